#!/usr/bin/env bash
# The start: the server stand-in (asset host, identity config, game server) on 127.0.0.1:8642, then the game.
# usage: bash start.sh [persistent data folder]   (the player's actions come on standard input, see host/Program.cs)
set -e
cd "$(dirname "$0")"
dotnet build stubs/Server -v:q -nologo > /dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll 8642 > server.log 2>&1 < /dev/null &
SERVER=$!
trap 'kill $SERVER 2> /dev/null' EXIT
until grep -q listening server.log 2> /dev/null; do
	kill -0 $SERVER 2> /dev/null || { cat server.log; exit 1; }
	sleep 0.2
done
dotnet run --project host -- "${1:-PersistentData}"
