#!/usr/bin/env bash
# Starts the game: the time server stand-in on 127.0.0.1, then the Player, which takes taps on standard input.
# Player.log and PlayerPrefs.json are kept in the working folder.
set -e
root=$(dirname "$0")
port=${TIME_SERVER_PORT:-8790}
dotnet build "$root/Game.sln" -v q -nologo >&2
dotnet "$root/stubs/TimeServer/bin/Debug/net10.0/TimeServer.dll" "$port" "${AD_STATE:-0}" >/dev/null &
trap 'kill $!' EXIT
export TIME_SERVER_URL=http://127.0.0.1:$port/index.php/app/user/getNcdConf
dotnet "$root/Player/bin/Debug/net10.0/Player.dll"
