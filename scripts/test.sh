#!/usr/bin/env bash
# test.sh: builds the solution, starts MariaDB with the schema, the SQL Server stand-in and the site,
# runs the tests, then stops what it started. Exits with the tests' status.
set -u
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
export MONO_IOMAP=all
dotnet build -nologo -v q Telnera.slnx || exit 1
bash scripts/services.sh start || exit 1
[ -f scripts/site.sh ] && { bash scripts/site.sh start || exit 1; }
dotnet test --no-build -nologo tests/Telnera.Tests.csproj "$@"
rc=$?
[ -f scripts/site.sh ] && bash scripts/site.sh stop
bash scripts/services.sh stop
exit $rc
