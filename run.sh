#!/bin/bash
# The start: builds the host and the server stand-in, starts the server on 127.0.0.1:$PORT (8080)
# and the host against it. The host's own arguments follow, e.g. ./run.sh --frames 600.
# run/ keeps the device's data and the server's players: delete it for a first run.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
dotnet build host/Host.csproj -nologo -v q
dotnet build stubs/Server/Server.csproj -nologo -v q
mkdir -p run
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$PORT" stubs/Server/data run/server_state.json > run/server.log &
SERVER=$!
trap 'kill $SERVER' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.1; done
dotnet host/bin/Debug/net10.0/Host.dll --data run/device --port "$PORT" --agree --frames 300 "$@"
