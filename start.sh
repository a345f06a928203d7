#!/usr/bin/env bash
# Starts ShopServer in the background and the device in the foreground, pointed at it; device commands on stdin.
set -euo pipefail
cd "$(dirname "$0")"
port="${PORT:-5080}"
mkdir -p .device-data
dotnet build stubs/Device/Device.csproj -v q -nologo > .device-data/build.log
dotnet build stubs/ShopServer/ShopServer.csproj -v q -nologo >> .device-data/build.log
dotnet stubs/ShopServer/bin/Debug/net10.0/ShopServer.dll --urls "http://127.0.0.1:$port" > .device-data/shopserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.3; done
dotnet stubs/Device/bin/Debug/net10.0/Device.dll --server "http://127.0.0.1:$port/" "$@"
