#!/usr/bin/env bash
# Starts, on 127.0.0.1:3389 only, a test slapd (own config and database under /tmp) holding dc=seldanor,dc=test with
# the AD attributes of ad.schema and the entries of ad.ldif; admin cn=admin,dc=seldanor,dc=test / secret.
# Used by the SELDANOR.AD tests. Idempotent. Installs the Debian packages when missing.
set -euo pipefail
D=$(cd "$(dirname "$0")" && pwd); S=/tmp/seldanor-ldap; PORT=${SELDANOR_LDAP_PORT:-3389}
if [ ! -x /usr/sbin/slapd ] || ! command -v ldapadd >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends slapd ldap-utils >/dev/null
fi
(exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && exit 0
rm -rf $S; mkdir -p $S/db
cat > $S/slapd.conf <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include $D/ad.schema
pidfile $S/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "dc=seldanor,dc=test"
rootdn "cn=admin,dc=seldanor,dc=test"
rootpw secret
directory $S/db
access to * by * read
CONF
/usr/sbin/slapd -f $S/slapd.conf -h "ldap://127.0.0.1:$PORT/"
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done
ldapadd -x -H ldap://127.0.0.1:$PORT -D cn=admin,dc=seldanor,dc=test -w secret -f $D/ad.ldif >/dev/null
