#!/usr/bin/env bash
# Builds the site and serves it at http://127.0.0.1:8080/ until stopped.
set -e
cd "$(dirname "$0")"
dotnet build src/Core.csproj
fastcgi-mono-server4 /applications=/:web /socket=tcp:127.0.0.1:9000 &
fastcgi=$!
trap 'kill $fastcgi' EXIT
nginx -p "$PWD/" -c nginx.conf
