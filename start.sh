#!/usr/bin/env bash
# Starts what the service needs (MariaDB with the schema loaded, the document server stand-in), then the service.
set -e
cd "$(dirname "$0")"
service mariadb start
mariadb < src/schema.sql
python3 stubs/omnidoc.py &
dotnet build src -v q
exec mono src/bin/Debug/net48/DownloadOmni.exe
