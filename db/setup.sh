#!/bin/bash
# Starts MariaDB on 127.0.0.1:3306 if needed and creates database/user `webbl`,
# loading db/*.sql in name order. Idempotent; `--reload` drops and reloads the database.
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
DB=webbl

if ! mysqladmin ping >/dev/null 2>&1; then
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  setsid mysqld_safe --user=mysql --bind-address=127.0.0.1 --port=3306 </dev/null >/dev/null 2>&1 &
  for i in $(seq 60); do
    mysqladmin ping >/dev/null 2>&1 && break
    sleep 1
  done
  mysqladmin ping >/dev/null 2>&1 || { echo "MariaDB did not start" >&2; exit 1; }
fi

if [ "$1" = "--reload" ]; then
  mysql -e "DROP DATABASE IF EXISTS $DB"
fi

if [ -z "$(mysql -N -e "SHOW DATABASES LIKE '$DB'")" ]; then
  mysql -e "CREATE DATABASE $DB CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
    CREATE USER IF NOT EXISTS '$DB'@'127.0.0.1' IDENTIFIED BY '$DB';
    CREATE USER IF NOT EXISTS '$DB'@'localhost' IDENTIFIED BY '$DB';
    GRANT ALL PRIVILEGES ON $DB.* TO '$DB'@'127.0.0.1';
    GRANT ALL PRIVILEGES ON $DB.* TO '$DB'@'localhost';
    FLUSH PRIVILEGES;"
  for f in "$DIR"/*.sql; do
    [ -e "$f" ] || continue
    echo "loading $(basename "$f")"
    mysql --default-character-set=utf8mb4 "$DB" < "$f" ||
      { mysql -e "DROP DATABASE $DB"; echo "failed loading $f; database dropped" >&2; exit 1; }
  done
fi
echo "MariaDB on 127.0.0.1:3306, database $DB ready"
