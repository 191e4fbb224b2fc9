#!/usr/bin/env bash
# Starts the server stand-in, then the app on the text display; stops the server when the app quits.
set -e
cd "$(dirname "$0")"
dotnet build Alvaren.sln -v q -nologo
dotnet run --no-build --project stubs/Serveur &
serveur=$!
trap 'kill $serveur' EXIT
sleep 2
dotnet run --no-build --project Alvaren.Console
