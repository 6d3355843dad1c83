#!/usr/bin/env bash
# Starts Redis (Debian's redis-server) on 127.0.0.1:6379 for the SELDANOR.Caching tests (RedisCache). DEBUG OBJECT
# (RedisCache.GetCacheSize) needs enable-debug-command on Redis 7. No persistence. Idempotent: installs the package
# when missing, starts the server when it does not answer.
set -euo pipefail
if [ ! -x /usr/bin/redis-server ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends redis-server >/dev/null
fi
up() { (exec 3<>/dev/tcp/127.0.0.1/6379) 2>/dev/null; }
if ! up; then
  debug=""; redis-server --version | grep -q ' v=[7-9]' && debug="--enable-debug-command yes"
  redis-server --port 6379 --bind 127.0.0.1 --daemonize yes --save "" --appendonly no $debug
fi
for i in $(seq 50); do up && break; sleep 0.2; done
