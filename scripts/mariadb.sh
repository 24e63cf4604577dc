#!/usr/bin/env bash
# Starts Debian's MariaDB on this machine (when it isn't running) and loads Asta's sample database
# (stubs/asta/asta.sql; user asta, password asta-pass). Run as root after scripts/setup.sh.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
    for i in $(seq 1 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 0.5; done
fi
mysql < "$root/stubs/asta/asta.sql"
