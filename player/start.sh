#!/usr/bin/env bash
# The start: the game-server stand-in on a free loopback port, then the game pointed at it through the
# proxy setting (http_proxy); the server stops when the game ends. Arguments go to the game (--seconds N).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q -clp:ErrorsOnly
dotnet build player/Player.csproj -nologo -v q -clp:ErrorsOnly
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "http://127.0.0.1:$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
cd player/bin/Debug/net10.0
http_proxy="http://127.0.0.1:$port" dotnet Player.dll "$@"
