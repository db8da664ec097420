#!/usr/bin/env bash
# Runs the program with the stand-ins of the servers it talks to, all on 127.0.0.1: stubs/AccountService
# (SOAP account service, port 8731), stubs/XmppGateway (XMPP, port 5222) and stubs/OnlineService (web
# services, upload and downloads on port 8780, SMTP sink on port 25, SNTP on port 123; ports 25 and 123 need
# root). The stand-ins stop when the program exits. Arguments go to the program.
set -euo pipefail
cd "$(dirname "$0")/../.."
standins=(AccountService XmppGateway OnlineService)
dotnet build SyriRen/SyriRen.csproj -nologo -v q
for s in "${standins[@]}"; do dotnet build "stubs/$s/$s.csproj" -nologo -v q; done
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
for s in "${standins[@]}"; do
  mono "stubs/$s/bin/Debug/net48/$s.exe" & pids+=($!)
done
sleep 2
program=SyriRen/bin/Debug/net48/SyriRen.exe
if [ -n "${DISPLAY:-}" ]; then mono "$program" "$@"; else xvfb-run -a mono "$program" "$@"; fi
