# Stand-in for the OmniDoc document server: serves the files of a folder, named "<index>_<name>", by their index.
# Usage: python3 stubs/omnidoc.py [port] [folder]   (defaults: 8091, stubs/docs)
import base64, json, os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8091
FOLDER = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(__file__), "docs")


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        req = json.loads(self.rfile.read(int(self.headers["Content-Length"])))
        index = req["NGOGetDocumentBDO"]["docIndex"]
        doc = {}
        for file in os.listdir(FOLDER):
            file_index, _, name = file.partition("_")
            if file_index == index:
                with open(os.path.join(FOLDER, file), "rb") as f:
                    content = f.read()
                doc = {"documentName": name, "documentType": os.path.splitext(name)[1].lstrip("."),
                       "documentSize": str(len(content)), "docContent": base64.b64encode(content).decode()}
        body = json.dumps({"NGOGetDocumentBDOResponse": doc}).encode()
        self.send_response(200 if doc else 404)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
