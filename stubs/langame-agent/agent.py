# Stand-in for the LanGame club agent (LanGameService), which can't be had here:
# an HTTPS server on 127.0.0.1:2556 that serves GET /F5/ShowConfig, the agent's LocalStatus JSON,
# read from the data file it is given at each request.
# Usage: agent.py DATA_FILE CERT_FILE KEY_FILE
import http.server
import ssl
import sys

data_file, cert_file, key_file = sys.argv[1:4]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path != "/F5/ShowConfig":
            self.send_error(404)
            return
        with open(data_file, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = http.server.ThreadingHTTPServer(("127.0.0.1", 2556), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert_file, key_file)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
