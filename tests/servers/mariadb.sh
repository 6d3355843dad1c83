#!/usr/bin/env bash
# Starts MariaDB (Debian's mariadb-server; it stands in for SQL Server under the EF6 database-first models) on
# 127.0.0.1:3306, creates the databases seldanor_admin (010 and 014 AdminEntities), seldanor_solsavo (011 SolsaVoEntities)
# and seldanor_projects (033 ProjectsEntities) with the user seldanor / seldanor, and loads their schema scripts.
# Idempotent: installs the packages when missing, starts the server when it does not answer, creates what is missing.
set -euo pipefail
cd "$(dirname "$0")/../.."
if [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends mariadb-server mariadb-client >/dev/null
fi
up() { (exec 3<>/dev/tcp/127.0.0.1/3306) 2>/dev/null; }
if ! up; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --bind-address=127.0.0.1 --port=3306 >/dev/null 2>&1 &)
  for i in $(seq 100); do up && mariadb -e 'SELECT 1' >/dev/null 2>&1 && break; sleep 0.3; done
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS seldanor_admin CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS seldanor_solsavo CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS seldanor_projects CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS 'seldanor'@'localhost' IDENTIFIED BY 'seldanor';
CREATE USER IF NOT EXISTS 'seldanor'@'127.0.0.1' IDENTIFIED BY 'seldanor';
GRANT ALL ON seldanor_admin.* TO 'seldanor'@'localhost', 'seldanor'@'127.0.0.1';
GRANT ALL ON seldanor_solsavo.* TO 'seldanor'@'localhost', 'seldanor'@'127.0.0.1';
GRANT ALL ON seldanor_projects.* TO 'seldanor'@'localhost', 'seldanor'@'127.0.0.1';
SQL
# The scripts create only the tables that are missing.
mariadb seldanor_admin < 010_SELDANORDeploySoldavikDL/Database/admin.sql
mariadb seldanor_solsavo < 011_SELDANORDeploySoldavikSolsaVoDL/Database/solsavo.sql
mariadb seldanor_projects < 033_SELDANORTasksTesterDAL/Database/projects.sql
