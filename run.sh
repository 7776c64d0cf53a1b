#!/usr/bin/env bash
# Builds the site, starts MariaDB with the schema and serves src/ on http://127.0.0.1:8080 until stopped.
# `bash run.sh test` loads the tests' staff rows, runs the tests, then stops what it started.
set -e
cd "$(dirname "$0")"
dotnet build src/Inventory.csproj
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start
    started_db=1
fi
mysql < db/schema.sql
fastcgi-mono-server4 --applications=/:"$PWD/src" --socket=tcp:127.0.0.1:9000 &
mono=$!
nginx -p "$PWD" -c nginx.conf &
web=$!
trap 'kill $mono $web; [ -z "$started_db" ] || service mariadb stop' EXIT
for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/crpodocfromselbatch.aspx && break
    sleep 1
done
if [ "$1" = test ]; then
    mysql pos < tests/staffs.sql
    dotnet test tests
else
    echo "Serving http://127.0.0.1:8080/"
    wait
fi
