#!/usr/bin/env bash
# Starts the LanGame club agent stand-in (agent.py) as a process named LanGameService.
# Makes its certificate for 127.0.0.1 once and has this machine trust it: the system's CA store,
# then Mono's (cert-sync). Run as root. Usage: start.sh [DATA_FILE]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=$(realpath "${1:-$here/showconfig.json}")
state=/tmp/langame-agent
mkdir -p "$state"
if [ ! -f /usr/local/share/ca-certificates/langame-agent.crt ] || [ ! -f "$state/agent.key" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
        -addext "subjectAltName=IP:127.0.0.1" -keyout "$state/agent.key" -out "$state/agent.crt" 2>/dev/null
    cp "$state/agent.crt" /usr/local/share/ca-certificates/langame-agent.crt
    update-ca-certificates >/dev/null 2>&1
    cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
fi
# Mono knows a process by its executable's name
cp /usr/bin/python3.11 "$state/LanGameService"
exec "$state/LanGameService" "$here/agent.py" "$data" "$state/agent.crt" "$state/agent.key"
