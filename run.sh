#!/usr/bin/env bash
# Builds the client and the stand-in Cyretra host, starts the host on port 8080 (host "Local"
# in CyretraHostList.xml), starts YMA.exe from its output folder and stops the host when it ends.
set -e
cd "$(dirname "$0")"
dotnet build src/YMA.csproj -nologo -v q
dotnet build stubs/CyretraHost/CyretraHost.csproj -nologo -v q
mono stubs/CyretraHost/bin/Debug/net48/CyretraHost.exe 8080 &
host=$!
trap 'kill $host 2>/dev/null' EXIT
cd src/bin/Debug/net48
mono YMA.exe
