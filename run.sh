#!/usr/bin/env bash
# Builds everything, then starts the SQL Server stand-in (stubs/SqlServer), Debian's fastcgi-mono-server4 on src/ and
# nginx (nginx.conf), so that the service answers on http://localhost:56841/ until Ctrl-C.
#   bash run.sh [FILE.sql ...]   the stand-in runs these SQL files after the schema: rows to try the service with
#   bash run.sh test             starts them on tests/seed.sql, runs the tests, stops them and exits with the tests' status
set -u
cd "$(dirname "$0")"
dotnet build -nologo -v q || exit 1
files=("$@")
[[ ${1:-} == test ]] && files=(tests/seed.sql)
prefix=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$prefix"' EXIT
trap exit INT TERM
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "${files[@]}" &
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:56840 &
nginx -p "$prefix" -e stderr -c "$PWD/nginx.conf" &
for i in $(seq 120); do
    curl -sf -o /dev/null http://localhost:56841/api/cities && break
    sleep 1
done
if [[ ${1:-} == test ]]; then
    dotnet test tests --no-build
    exit
fi
echo "AirMonit service on http://localhost:56841/api/ (Ctrl-C stops it)"
wait
