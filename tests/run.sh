#!/usr/bin/env bash
# Serves a copy of src/ with the check page of tests/ on loopback ports, runs each test_ function below,
# and prints 'N passed, N failed'; exits non-zero when a test fails.
cd "$(dirname "$0")/.."
port=${TEST_PORT:-8090}
base=http://127.0.0.1:$port/App_Master
site=$(mktemp -d)
cp -r src/. "$site"
./serve.sh "$site" "$port" > "$site.log" 2>&1 &
server=$!
trap 'kill $server; wait $server; rm -rf "$site" "$site.log"' EXIT
for i in $(seq 60); do curl -sf -o /dev/null "$base/HQ_LineNotify.aspx" && break; sleep 1; done

# The status and the Location header, as the server wrote them.
answer() { curl -s -D - -o /dev/null "$1" | tr -d '\r' | sed -n 's/^HTTP[^ ]* \([0-9]*\).*/\1/p; s/^Location: //p'; }

test_refuses_request_without_login_id() {
    [ "$(answer "$base/LineNotifyAuthorize.aspx?ID=&URL=x")" = "302
/App_Master/HQ_LineNotify.aspx?Sel=HQ_LineNotify.aspx&State=您登入的帳號發生錯誤。" ] &&
    curl -sL "$base/LineNotifyAuthorize.aspx?URL=x" | grep -q '<p>您登入的帳號發生錯誤。</p>'
}

passed=0 failed=0
for t in $(declare -F | awk '$3 ~ /^test_/ { print $3 }'); do
    if $t; then passed=$((passed + 1)); echo "ok $t"; else failed=$((failed + 1)); echo "FAILED $t"; fi
done
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
