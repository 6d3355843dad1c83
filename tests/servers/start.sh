#!/usr/bin/env bash
# Installs and starts, on 127.0.0.1 only, the servers the tests talk to. Used by .ci/run and the README.
set -euo pipefail
