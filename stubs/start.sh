#!/usr/bin/env bash
# Starts the program: the school server stand-in on 127.0.0.1, then the stand-in phone pointed at it
# (TELRILIA_SERVER, TELRILIA_PAYMENTS); the server stops when the phone quits.
cd "$(dirname "$0")/.."
dotnet build TelriLia.sln -v q -nologo >&2 || exit 1
port=${TELRILIA_PORT:-5080}
dotnet stubs/SchoolApi/bin/Debug/net10.0/SchoolApi.dll --urls "http://127.0.0.1:$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
export TELRILIA_SERVER="http://127.0.0.1:$port" TELRILIA_PAYMENTS="http://127.0.0.1:$port"
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
