#!/usr/bin/env bash
# Starts the stand-in leaderboard server from stubs/ and the game against it; the server stops
# when the game ends.
set -e
cd "$(dirname "$0")"
dotnet build LeaderBoard.slnx
dotnet stubs/LeaderboardServer/bin/Debug/net10.0/LeaderboardServer.dll &
trap 'kill $!' EXIT
LEADERBOARD_ADDRESS_LOOKUP=http://localhost:45291/ip dotnet run --no-build --project src/LeaderBoard
