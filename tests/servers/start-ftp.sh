#!/usr/bin/env bash
# Starts, on 127.0.0.1 only, the FTP server (pyftpdlib, port 2121) and a second sshd for SFTP (port 2222) that the
# SELDANOR.FTP tests use. Idempotent. Installs the Debian packages when missing.
set -euo pipefail
S=/tmp/seldanor-ftpad
FTP_PORT=${SELDANOR_FTP_PORT:-2121}; SFTP_PORT=${SELDANOR_SFTP_PORT:-2222}
SFTP_USER=seldanorftp; PASS=seldanor
if ! /usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null || [ ! -x /usr/sbin/sshd ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends python3-pyftpdlib openssh-server >/dev/null
fi
mkdir -p $S/ftp /run/sshd
# FTP: user seldanor / seldanor, root $S/ftp
if ! (exec 3<>/dev/tcp/127.0.0.1/$FTP_PORT) 2>/dev/null; then
  nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p $FTP_PORT -w -d $S/ftp -u seldanor -P $PASS >$S/ftp.log 2>&1 &
fi
# SFTP: system user $SFTP_USER / seldanor (password) or the key $S/id_ed25519, chrooted to $R (as most SFTP hosts
# are): it sees "/" as its root and home and writes under /files.
R=/srv/seldanor-sftp
mkdir -p $R/files && chmod 755 /srv $R
id $SFTP_USER >/dev/null 2>&1 || useradd -M -d / -s /bin/sh $SFTP_USER
echo "$SFTP_USER:$PASS" | chpasswd
chown $SFTP_USER $R/files
[ -f $S/host_key ] || ssh-keygen -q -t ed25519 -N '' -f $S/host_key
[ -f $S/id_ed25519 ] || ssh-keygen -q -t ed25519 -N '' -f $S/id_ed25519
cp $S/id_ed25519.pub $S/authorized_keys
cat > $S/sshd_config <<CONF
Port $SFTP_PORT
ListenAddress 127.0.0.1
HostKey $S/host_key
PidFile $S/sshd.pid
AuthorizedKeysFile $S/authorized_keys
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
StrictModes no
AllowUsers $SFTP_USER
Subsystem sftp internal-sftp
ChrootDirectory $R
ForceCommand internal-sftp
CONF
if ! (exec 3<>/dev/tcp/127.0.0.1/$SFTP_PORT) 2>/dev/null; then
  /usr/sbin/sshd -f $S/sshd_config -E $S/sshd.log
fi
for p in $FTP_PORT $SFTP_PORT; do
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$p) 2>/dev/null && break; sleep 0.2; done
done
