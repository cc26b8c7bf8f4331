#!/usr/bin/env bash
# Serves a copy of src/ with the check page of tests/ on loopback ports, runs each test_ function below,
# and prints 'N passed, N failed'; exits non-zero when a test fails.
cd "$(dirname "$0")/.."
port=${TEST_PORT:-8090}
base=http://127.0.0.1:$port/App_Master
site=$(mktemp -d)
cp -r src/. "$site"
cp tests/state.aspx "$site/App_Master/"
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

test_authorize_sends_browser_to_line_notify_with_state_that_reads_back() {
    local page
    page=$(curl -s -D - "$base/LineNotifyAuthorize.aspx?ID=alice&URL=http://127.0.0.1:$port/cb" | tr -d '\r')
    local state=$(sed -n 's|^Location: https://notify-bot.line.me/oauth/authorize?response_type=code&client_id=YOUR_LINE_NOTIFY_CLIENT_ID&redirect_uri=http://127.0.0.1:'$port'/cb&scope=notify&state=||p' <<< "$page")
    [ "$(head -1 <<< "$page")" = "HTTP/1.1 302 Found" ] && [ -n "$state" ] &&
    grep -A1 '<title>' <<< "$page" | grep -q 'HQ LINE Notify' &&
    [ "$(curl -s "$base/state.aspx?state=$state" | tr -d '\r\n')" = '{"id":"alice","client_id":"YOUR_LINE_NOTIFY_CLIENT_ID","type":"A"}' ]
}

passed=0 failed=0
for t in $(declare -F | awk '$3 ~ /^test_/ { print $3 }'); do
    if $t; then passed=$((passed + 1)); echo "ok $t"; else failed=$((failed + 1)); echo "FAILED $t"; fi
done
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
