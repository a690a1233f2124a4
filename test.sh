#!/usr/bin/env bash
# Builds everything, then runs all tests in a network namespace of their own (multicast on its
# loopback, nothing sent outside), with the site (start.sh) and a POP3 server started and stopped here.
set -e
cd "$(dirname "$0")"
if [ "$1" != "--in-netns" ]; then
	dotnet build PolClient.slnx
	exec unshare -n "$0" --in-netns
fi
ip link set lo up
ip route add 224.0.0.0/4 dev lo
pop3=$(mktemp -d)
chmod 755 "$pop3"
mkdir -p "$pop3/Maildir/new" "$pop3/Maildir/cur" "$pop3/Maildir/tmp" "$pop3/home"
echo 'grid:{PLAIN}secret' > "$pop3/passwd"
chown -R mail:mail "$pop3/Maildir" "$pop3/home"
sed "s|@DIR@|$pop3|g" tests/pop3/dovecot.conf > "$pop3/dovecot.conf"
dovecot -c "$pop3/dovecot.conf"
./start.sh --no-build
set +e
POP3_MAILDIR="$pop3/Maildir" POLCLIENT_ORDERS="$(pwd)/stubs/orders.txt" dotnet test --no-build PolClient.slnx
rc=$?
./stop.sh
dovecot -c "$pop3/dovecot.conf" stop
rm -rf "$pop3"
exit $rc
