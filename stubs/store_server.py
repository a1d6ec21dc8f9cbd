#!/usr/bin/env python3
"""Plain stand-in for the store (wm.store.example) and its ad service, not the real server.
Listens on 127.0.0.1, port from the first argument (8080 when none); /ads.php answers "success",
any other path a plain HTML home page. Proxy-form requests (absolute URL) count by their path only.
Each request's path is printed."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit


class Store(BaseHTTPRequestHandler):
    def do_GET(self):
        path = urlsplit(self.path).path or "/"
        print(path, flush=True)
        if path == "/ads.php":
            body, kind = b"success", "text/plain"
        else:
            body, kind = "<html><body><h1>应用市场</h1></body></html>".encode("utf-8"), "text/html; charset=utf-8"
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    HTTPServer(("127.0.0.1", port), Store).serve_forever()
