#!/usr/bin/env bash
# start.sh: builds, starts MariaDB with the schema and the SQL Server stand-in (services.sh), then the site
# (site.sh: fastcgi-mono-server4 behind nginx on 127.0.0.1:SITE_PORT, default 8080), and prints its address.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
dotnet build -nologo -v q Telnera.slnx
bash scripts/services.sh start
bash scripts/site.sh start
echo "Site: http://127.0.0.1:${SITE_PORT:-8080}/"
