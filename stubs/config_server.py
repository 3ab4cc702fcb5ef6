# Stands in for the remote-config server that the game downloads its config from: answers every
# GET with the config file it is given, read anew on each request, whatever the path.
# Usage: python3 stubs/config_server.py CONFIG_FILE [PORT]   (port 8765 by default)
import http.server
import sys

config_file = sys.argv[1]
port = int(sys.argv[2]) if len(sys.argv) > 2 else 8765


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        with open(config_file, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()
