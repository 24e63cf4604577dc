# Stand-in for the LanGame public API, which can't be had here.
# Serves, for the X-API-KEY given at start, GET /public_api/tariffs/types_groups/list and
# /public_api/guests/sessions?page_limit=N&page=P (pages from 1), in the envelope {status, data},
# from a JSON data file.
# Usage: server.py PORT API_KEY DATA_FILE
import http.server
import json
import sys
from urllib.parse import parse_qs, urlparse

port, api_key, data_file = int(sys.argv[1]), sys.argv[2], sys.argv[3]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.headers.get("X-API-KEY") != api_key:
            return self.answer(401, {"status": False, "data": "wrong key"})
        url = urlparse(self.path)
        query = parse_qs(url.query)
        if url.path == "/public_api/tariffs/types_groups/list":
            result = data["types_groups"]
        elif url.path == "/public_api/guests/sessions":
            limit, page = int(query.get("page_limit", ["100"])[0]), int(query.get("page", ["1"])[0])
            result = data["guests_sessions"][(page - 1) * limit:page * limit]
        else:
            return self.answer(404, {"status": False, "data": "not found"})
        self.answer(200, {"status": True, "data": result})

    def log_message(self, *args):
        pass

    def answer(self, status, envelope):
        body = json.dumps(envelope).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


with open(data_file, encoding="utf-8") as f:
    data = json.load(f)
http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
