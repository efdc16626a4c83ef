#!/usr/bin/env bash
# Starts the EL upload station here: builds it, starts its stand-ins (stubs/start.sh) and runs
# UploadEL.exe under Mono. Sign in as op01 / 123456 (sample data).
set -e
cd "$(dirname "$0")"
source stubs/start.sh
cd bin && mono UploadEL.exe
