#!/usr/bin/env bash
# Starts, on 127.0.0.1 only, the FTP server (vsftpd, port 2121) and a second sshd for SFTP (port 2222) that the
# SELDANOR.FTP tests use: one system user seldanorftp / seldanor (SFTP also takes the key $S/id_ed25519), chrooted on
# both. FTP root: $S/ftp. SFTP root: $R, writable folder /files. Idempotent. Installs the Debian packages when missing.
# (vsftpd, not pyftpdlib: Mono's FtpWebRequest sends SIZE in ASCII mode, which pyftpdlib refuses.)
set -euo pipefail
S=/tmp/seldanor-ftpad; R=/srv/seldanor-sftp; U=seldanorftp
if [ ! -x /usr/sbin/vsftpd ] || [ ! -x /usr/sbin/sshd ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends vsftpd openssh-server >/dev/null
fi
mkdir -p $S/ftp $R/files /run/sshd /var/run/vsftpd/empty && chmod 755 /srv $R
id $U >/dev/null 2>&1 || useradd -M -d / -s /bin/sh $U
echo "$U:seldanor" | chpasswd
chown $U $S/ftp $R/files
up() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
if ! up 2121; then
  cat > $S/vsftpd.conf <<CONF
listen=YES
listen_address=127.0.0.1
listen_port=2121
background=YES
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_root=$S/ftp
chroot_local_user=YES
allow_writeable_chroot=YES
secure_chroot_dir=/var/run/vsftpd/empty
pam_service_name=vsftpd
seccomp_sandbox=NO
isolate=NO
isolate_network=NO
vsftpd_log_file=$S/vsftpd.log
CONF
  /usr/sbin/vsftpd $S/vsftpd.conf
fi
if ! up 2222; then
  [ -f $S/host_key ] || ssh-keygen -q -t ed25519 -N '' -f $S/host_key
  [ -f $S/id_ed25519 ] || ssh-keygen -q -t ed25519 -N '' -f $S/id_ed25519
  cp $S/id_ed25519.pub $S/authorized_keys
  cat > $S/sshd_config <<CONF
Port 2222
ListenAddress 127.0.0.1
HostKey $S/host_key
PidFile $S/sshd.pid
AuthorizedKeysFile $S/authorized_keys
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
StrictModes no
AllowUsers $U
Subsystem sftp internal-sftp
ChrootDirectory $R
ForceCommand internal-sftp
CONF
  /usr/sbin/sshd -f $S/sshd_config -E $S/sshd.log
fi
for p in 2121 2222; do for i in $(seq 50); do up $p && break; sleep 0.2; done; done
