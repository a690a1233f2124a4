#!/usr/bin/env bash
# Builds (unless --no-build), starts the site behind nginx on 127.0.0.1:80 and registers the order server's key range.
# The pids go to .run/; ./stop.sh stops both servers.
set -e
cd "$(dirname "$0")"
top=$(pwd)
[ "$1" = "--no-build" ] || dotnet build PolClient.slnx
mkdir -p .run/tmp
mcs -nologo -out:.run/Register.exe -r:PolClient/bin/PolClient.dll -r:System.Web.Services -r:System.Runtime.Serialization.Formatters.Soap stubs/Register.cs
fastcgi-mono-server4 --applications=/:"$top/stubs",/PolClient:"$top/PolClient" --socket=tcp:127.0.0.1:9000 > .run/fastcgi.log 2>&1 &
echo $! > .run/fastcgi.pid
nginx -p "$top/.run" -c "$top/host/nginx.conf"
# The first request of each application compiles it.
for i in $(seq 120); do
	curl -sf -o /dev/null "http://127.0.0.1/ActiveNaming.asmx?disco" && break
	sleep 1
done
MONO_PATH=PolClient/bin mono .run/Register.exe http://127.0.0.1/ActiveNaming.asmx Polaris.dll ShoppingOrder 0 500 Paris
echo "http://127.0.0.1/PolClient/WebForm1.aspx"
