#!/usr/bin/env bash
# Starts the example site after the README's build: fastcgi-mono-server4 serves example/ at / and
# stubs/ at /stubs, nginx serves both on 127.0.0.1:$PORT. Ctrl-C (or SIGTERM) stops both.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$(dirname "$here")"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"
run="$here/.run"
export MONO_IOMAP=all

mkdir -p "$here/bin" "$run"
cp "$root/src/ValmeRio.KFileUploadPlus/bin/Debug/net48/ValmeRio.KFileUploadPlus.dll" \
   "$root/src/ValmeRio.KFileUploadPlus.WebControls/bin/Debug/net48/ValmeRio.KFileUploadPlus.WebControls.dll" "$here/bin/"

cat > "$here/licence.config" <<CONFIG
<KUploadPlus.Properties.Settings>
  <setting name="ValmeRio_KFileUploadPlus_com_fenvilix_webservices_KLicenseService" serializeAs="String">
    <value>http://127.0.0.1:$PORT/stubs/KLicenseService.asmx</value>
  </setting>
</KUploadPlus.Properties.Settings>
CONFIG

user=""
[ "$(id -u)" = 0 ] && user="user root;"
cat > "$run/nginx.conf" <<CONFIG
$user
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    client_max_body_size 0;
    server {
        listen 127.0.0.1:$PORT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONFIG

pids=()
stop() {
    trap - EXIT INT TERM
    kill "${pids[@]}" 2>/dev/null || true
    wait "${pids[@]}" 2>/dev/null || true
}
trap stop EXIT INT TERM

fastcgi-mono-server4 --applications="/:$here,/stubs:$root/stubs" --socket="tcp:127.0.0.1:$FASTCGI_PORT" \
    --logfile="$run/fastcgi.log" &
pids+=($!)
nginx -c "$run/nginx.conf" -p "$run" &
pids+=($!)

echo "Serving http://127.0.0.1:$PORT/Default.aspx (licence stand-in: http://127.0.0.1:$PORT/stubs/KLicenseService.asmx); Ctrl-C stops."
wait -n "${pids[@]}"
