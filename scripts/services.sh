#!/usr/bin/env bash
# services.sh start|stop: MariaDB in a folder of its own, loaded with the project's schema
# (Telnera.Promotion.DataManager/sql/*.sql), and the SQL Server stand-in (stubs/SqlServer) in front of it.
# Also the mail server that sendPassword.aspx names: an /etc/hosts line points smtp.shop.example at this
# machine, where Debian's aiosmtpd keeps each mail it receives in the Maildir .run/mail.
# Settings (environment): RUN_DIR, DB_PORT, TDS_PORT.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN_DIR=${RUN_DIR:-$ROOT/.run}
DB_PORT=${DB_PORT:-3307}
TDS_PORT=${TDS_PORT:-14330}
SOCK=$RUN_DIR/mysqld.sock
mkdir -p "$RUN_DIR"
case "$1" in
start)
  if ! mariadb-admin -S "$SOCK" -uroot ping >/dev/null 2>&1; then
    rm -rf "$RUN_DIR/db"
    mariadb-install-db --datadir="$RUN_DIR/db" --user=root --lower-case-table-names=1 >"$RUN_DIR/db-install.log" 2>&1
    mariadbd --datadir="$RUN_DIR/db" --user=root --socket="$SOCK" --port="$DB_PORT" --bind-address=127.0.0.1 \
      --lower-case-table-names=1 --pid-file="$RUN_DIR/mysqld.pid" >"$RUN_DIR/db.log" 2>&1 &
    for i in $(seq 60); do mariadb-admin -S "$SOCK" -uroot ping >/dev/null 2>&1 && break; sleep 0.5; done
    mariadb -S "$SOCK" -uroot -e "create database if not exists telnera character set utf8mb4;
      create user if not exists 'telnera'@'127.0.0.1' identified by 'telnera';
      grant all on telnera.* to 'telnera'@'127.0.0.1';"
    for f in "$ROOT"/Telnera.Promotion.DataManager/sql/*.sql; do
      [ -f "$f" ] && mariadb -S "$SOCK" -uroot telnera < "$f"
    done
  fi
  if ! (exec 3<>/dev/tcp/127.0.0.1/$TDS_PORT) 2>/dev/null; then
    dotnet build -v q -nologo "$ROOT/stubs/SqlServer/SqlServer.csproj" -o "$RUN_DIR/sqlserver" >"$RUN_DIR/sqlserver-build.log"
    TDS_PORT=$TDS_PORT TDS_MARIADB="Server=127.0.0.1;Port=$DB_PORT;Database=telnera;User ID=telnera;Password=telnera" \
      nohup dotnet "$RUN_DIR/sqlserver/SqlServer.dll" >"$RUN_DIR/sqlserver.log" 2>&1 &
    echo $! > "$RUN_DIR/sqlserver.pid"
    for i in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/$TDS_PORT) 2>/dev/null && break; sleep 0.5; done
  fi
  grep -q ' smtp.shop.example$' /etc/hosts || echo "127.0.0.1 smtp.shop.example" >> /etc/hosts
  if ! (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null; then
    nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$RUN_DIR/mail" >"$RUN_DIR/smtp.log" 2>&1 &
    echo $! > "$RUN_DIR/smtp.pid"
    for i in $(seq 20); do (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null && break; sleep 0.5; done
  fi
  ;;
stop)
  [ -f "$RUN_DIR/smtp.pid" ] && kill "$(cat "$RUN_DIR/smtp.pid")" 2>/dev/null || true
  [ -f "$RUN_DIR/sqlserver.pid" ] && kill "$(cat "$RUN_DIR/sqlserver.pid")" 2>/dev/null || true
  mariadb-admin -S "$SOCK" -uroot shutdown 2>/dev/null || true
  ;;
esac
