# Builds the station and starts the stand-ins it needs here, in the background, for run.sh and
# test.sh (sourced): the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:1433 with the schema
# and the sample data in a fresh data folder, the FTP server (Debian's python3-pyftpdlib) on
# 127.0.0.1:21 with the user of src/UploadEL.json, and Xvfb on :99 when DISPLAY is not set. The
# station's folders live under /tmp/uploadel: EL (EL_PATH in config.ini), backup (BACKUP_DIR in the
# sample data), ftp (the FTP root) and sql. Everything started here ends with the shell.
UPLOADEL_ROOT=/tmp/uploadel
dotnet build UploadEL.slnx -v q -nologo >/tmp/uploadel-build.log 2>&1 || { cat /tmp/uploadel-build.log; exit 1; }
pkill -f SqlServerStandIn.dll 2>/dev/null || true
pkill -f "pyftpdlib -i 127.0.0.1 -p 21" 2>/dev/null || true
rm -rf "$UPLOADEL_ROOT"
mkdir -p "$UPLOADEL_ROOT"/EL/A "$UPLOADEL_ROOT"/EL/B "$UPLOADEL_ROOT"/backup "$UPLOADEL_ROOT"/ftp
STANDIN_PIDS=""
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll "$UPLOADEL_ROOT/sql" db/mes_schema.sql stubs/sample_data.sql >"$UPLOADEL_ROOT/sql.log" 2>&1 &
STANDIN_PIDS="$STANDIN_PIDS $!"
ftp_user=$(/usr/bin/python3 -c 'import json,sys; c=json.load(open("src/UploadEL.json")); print(c["ftpUser"], c["ftpPass"])')
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -d "$UPLOADEL_ROOT/ftp" -u ${ftp_user% *} -P ${ftp_user#* } >"$UPLOADEL_ROOT/ftp.log" 2>&1 &
STANDIN_PIDS="$STANDIN_PIDS $!"
if [ -z "$DISPLAY" ]; then
    Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 &
    STANDIN_PIDS="$STANDIN_PIDS $!"
    export DISPLAY=:99
fi
trap 'kill $STANDIN_PIDS 2>/dev/null' EXIT
for port in 1433 21; do
    for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
export MONO_IOMAP=all
