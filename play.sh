#!/usr/bin/env bash
# Starts the game-server stand-in and the example host together; type the example's commands.
# The engine's log (Debug.Log) goes to example.log. Usage: ./play.sh [scene]
set -e
cd "$(dirname "$0")"
dotnet build Game.slnx -v q -nologo >/dev/null
PORT=${GAME_SERVER_PORT:-8075}
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$PORT" >/dev/null &
trap 'kill $!' EXIT
sleep 1
GAME_SERVER_URL=http://127.0.0.1:$PORT dotnet example/bin/Debug/net10.0/Example.dll "$@" 2>example.log
