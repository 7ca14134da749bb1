#!/usr/bin/env bash
# Builds the control into the site's bin and serves the example site on http://127.0.0.1:PORT/:
# Debian's nginx-light passes every request to Debian's mono-fastcgi-server4 on PORT + 1.
# Ctrl+C stops both.
set -euo pipefail
PORT=${PORT:-8080}
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/../../GardaLix.SwiffChartGenerator/GardaLix.SwiffChartGenerator.csproj" -o "$here/www/bin"

run=$(mktemp -d)
sed -e "s/@PORT@/$PORT/" -e "s/@FASTCGI_PORT@/$((PORT + 1))/" "$here/nginx.conf" > "$run/nginx.conf"
fastcgi-mono-server4 --applications=/:"$here/www" --socket=tcp:127.0.0.1:$((PORT + 1)) &
trap 'kill $! 2>/dev/null' EXIT
echo "Serving http://127.0.0.1:$PORT/Default.aspx"
nginx -p "$run/" -c "$run/nginx.conf" -g 'daemon off;'
