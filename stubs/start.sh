#!/usr/bin/env bash
# Starts the server with its stand-ins, all on loopback:
# - the OIDC sign-in stand-in (stubs/OidcProvider) on http://localhost:5100
# - Debian's aiosmtpd as the SMTP receiver on localhost:2525 (prints every mail it receives)
# - python3's http.server as the update server on http://localhost:8081, serving stubs/updates
set -eu
cd "$(dirname "$0")/.."
/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || { apt-get update -qq && apt-get install -y -qq python3-aiosmtpd; }
mkdir -p stubs/updates
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet run --project stubs/OidcProvider --urls http://localhost:5100 &
/usr/bin/python3 -m aiosmtpd -n -l localhost:2525 &
python3 -m http.server 8081 --bind 127.0.0.1 --directory stubs/updates &
# the loopback SMTP receiver speaks no TLS
SmtpSettings__0__EnableSsl=false dotnet run --project src/OfficeTheGathering.Server
