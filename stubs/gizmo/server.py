# Stand-in for the Gizmo club server's REST API, which can't be had here.
# Serves, behind HTTP Basic auth, the GET calls the authorization server makes, each in Gizmo's
# envelope {version, result, httpStatusCode, message, isError}, from a JSON data file:
#   /api/hostcomputers, /api/usersessions/active, /api/users/{id}/producttime,
#   /api/v2.0/products (IsDeleted, ProductType and Limit honoured).
# Usage: server.py PORT LOGIN PASSWORD DATA_FILE
import base64
import http.server
import json
import re
import sys
from urllib.parse import parse_qs, urlparse

port, login, password, data_file = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
expected = "Basic " + base64.b64encode(f"{login}:{password}".encode()).decode()


def products(query):
    items = data["products"]
    if "IsDeleted" in query:
        deleted = query["IsDeleted"][0].lower() == "true"
        items = [p for p in items if p["isDeleted"] == deleted]
    if "ProductType" in query:
        items = [p for p in items if p["productType"] == int(query["ProductType"][0])]
    if "Limit" in query:
        items = items[:int(query["Limit"][0])]
    return {"data": items, "meta": {"nextCursor": 0, "previousCursor": 0}}


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.headers.get("Authorization") != expected:
            return self.answer(401, None, "Unauthorized")
        url = urlparse(self.path)
        user = re.fullmatch(r"/api/users/(\d+)/producttime", url.path)
        if url.path == "/api/hostcomputers":
            result = data["hostcomputers"]
        elif url.path == "/api/usersessions/active":
            result = data["usersessions_active"]
        elif user:
            result = data["producttime"].get(user.group(1), [])
        elif url.path == "/api/v2.0/products":
            result = products(parse_qs(url.query))
        else:
            return self.answer(404, None, "Not found")
        self.answer(200, result, None)

    def log_message(self, *args):
        pass

    def answer(self, status, result, message):
        body = json.dumps({"version": "2.0", "result": result, "httpStatusCode": status,
                           "message": message, "isError": status != 200}).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


with open(data_file, encoding="utf-8") as f:
    data = json.load(f)
http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
