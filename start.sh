#!/usr/bin/env bash
# The start: builds, starts the server stand-in on 127.0.0.1:$GAMESERVER_PORT (default 5080) unless one already
# answers there, runs the game with typed commands from standard input, and stops the server it started at the end.
# Usage: ./start.sh [data-folder]    ./start.sh --server  (the server alone, for several starts of the game)
# GAMESERVER_DATA=file: the server's data file instead of stubs/GameServer/data.json; GAMESERVER_START=0: no server.
set -e
cd "$(dirname "$0")"
export GAMESERVER_PORT="${GAMESERVER_PORT:-5080}"
server_cmd=(dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$GAMESERVER_PORT" ${GAMESERVER_DATA:+--data "$GAMESERVER_DATA"})
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$GAMESERVER_PORT") 2>/dev/null; }
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q -clp:ErrorsOnly\;NoSummary >&2
if [ "$1" = --server ]; then exec "${server_cmd[@]}"; fi
dotnet build example/Example.csproj -nologo -v q -clp:ErrorsOnly\;NoSummary >&2
if [ "${GAMESERVER_START:-1}" != 0 ] && ! answers; then
  "${server_cmd[@]}" >&2 &
  server=$!
  trap 'kill $server 2>/dev/null' EXIT
  for _ in $(seq 100); do answers && break; sleep 0.2; done
fi
dotnet example/bin/Debug/net10.0/Example.dll "${1:-player-data}"
