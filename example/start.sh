#!/usr/bin/env bash
# Builds WebControlLibraryX, lays out the example site and serves it with fastcgi-mono-server4
# behind nginx on 127.0.0.1 until stopped (Ctrl+C or SIGTERM stops both servers).
# Usage: bash example/start.sh [PORT] [EXTRA_PAGES_DIR]; PORT also comes from $PORT (default 8080),
# the FastCGI server listens on PORT+1, and the .aspx files of EXTRA_PAGES_DIR join the site.
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-${PORT:-8080}}
extra=${2:-}
work=$(mktemp -d)
site=$work/site

dotnet build "$here/../src/WebControlLibraryX.csproj" -c Release -o "$work/build" -nologo -v quiet >&2
mkdir -p "$site/bin" "$work/tmp"
cp "$here/Default.aspx" "$here/web.config" "$here/../src/WebNavControlX.ascx" "$site/"
cp -r "$here/../src/App_Themes" "$site/"
cp "$work/build/WebControlLibraryX.dll" "$site/bin/"
if [ -n "$extra" ]; then cp "$extra"/*.aspx "$site/"; fi

cat > "$work/nginx.conf" <<CONF
daemon off;
pid $work/nginx.pid;
error_log $work/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $work/tmp/body;
    fastcgi_temp_path $work/tmp/fastcgi;
    proxy_temp_path $work/tmp/proxy;
    uwsgi_temp_path $work/tmp/uwsgi;
    scgi_temp_path $work/tmp/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
mono_pid=$!
nginx -c "$work/nginx.conf" &
nginx_pid=$!
trap 'kill $mono_pid $nginx_pid 2>/dev/null; wait; rm -rf "$work"' EXIT
trap 'exit 0' INT TERM
echo "Serving http://127.0.0.1:$port/Default.aspx"
wait -n
