#!/usr/bin/env bash
# Installs and starts, on this machine only, what the tests talk to. Used by .ci/run and the README.
# Afterwards: export DISPLAY=:99 MONO_IOMAP=all
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get install -y -qq xvfb xauth matchbox-window-manager >/dev/null

# A display with a window manager for the Windows Forms parts (keys reach only the active window).
if ! pgrep -x Xvfb >/dev/null; then
  (Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &)
  sleep 2
  (DISPLAY=:99 matchbox-window-manager -use_titlebar no >/dev/null 2>&1 &)
fi

# FTP (vsftpd :2121) and SFTP (sshd :2222) with the test user and key; LDAP (slapd :3389) with AD attributes.
bash "$(dirname "$0")/start-ftp.sh"
bash "$(dirname "$0")/start-ldap.sh"

# Redis (:6379) for RedisCache; the SMTP sink is started by the tests that need it (python3-aiosmtpd).
bash "$(dirname "$0")/start-redis.sh"
apt-get install -y -qq python3-aiosmtpd >/dev/null

# MariaDB (:3306) with the admin, SolsaVo and projects databases, user seldanor, schemas loaded.
bash "$(dirname "$0")/mariadb.sh"
