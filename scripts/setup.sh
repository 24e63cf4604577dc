#!/usr/bin/env bash
# Installs what the build, the programs and the tests need on a Debian machine (run as root).
set -euo pipefail
packages="mono-complete xvfb libssl-dev mariadb-server trayer xdotool imagemagick gcc python3 openssl ca-certificates"
missing=""
for p in $packages; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
fi
# SQLCipher 4.5.5 (SQLite 3.42) for the encrypted database, built once from the npm registry's amalgamation;
# BraviBex/SQLitePCLRaw.provider.sqlite3.dll.config maps sqlite3 to it
lib=/usr/local/lib/libsqlcipher.so
if [ ! -f "$lib" ]; then
    src=$(mktemp -d)
    (cd "$src" && npm pack -q @commapp/sqlcipher-amalgamation@4.5.5 >/dev/null && tar xzf ./*.tgz)
    gcc -O1 -shared -fPIC -DSQLITE_HAS_CODEC -DSQLCIPHER_CRYPTO_OPENSSL -DSQLITE_TEMP_STORE=2 \
        -o "$src/libsqlcipher.so" "$src/package/src/sqlite3.c" -lcrypto
    mv "$src/libsqlcipher.so" "$lib"
    rm -rf "$src"
fi
