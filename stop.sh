#!/usr/bin/env bash
# Stops the servers that ./start.sh started.
cd "$(dirname "$0")"
[ -f .run/nginx.pid ] && kill "$(cat .run/nginx.pid)"
[ -f .run/fastcgi.pid ] && kill "$(cat .run/fastcgi.pid)"
rm -f .run/nginx.pid .run/fastcgi.pid
