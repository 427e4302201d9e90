#!/usr/bin/env python3
"""Stand-in for the SolbeRa portal (PortalUrl): the sign-in service answers, every licence check refuses.
GET api/portalSession?appId=&appSecret=          -> a session id for the app id/secret of appsettings.json, 401 for others
GET api/customer/lwLiteConnector/register         -> 403, connector registration refused
GET api/customer/lwLiteConnector/validation       -> 403, connector validation refused
GET api/customer/activate/{customer}/{plant}      -> 404 "Customer Not Found", activation refused
GET api/device/verify/                            -> 404, device verification refused
Every call is appended, one JSON line each (path, query, whether its session was known), to the store file (--store).
Usage: python3 portal.py --port 5206 --store portal.jsonl [--settings path/to/appsettings.json]"""
import argparse, json, os, uuid
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs

here = os.path.dirname(os.path.abspath(__file__))
ap = argparse.ArgumentParser()
ap.add_argument('--port', type=int, default=5206)
ap.add_argument('--store', default='portal.jsonl')
ap.add_argument('--settings', default=os.path.join(here, '..', '..', 'SolbeRa.Connect.Service', 'appsettings.json'))
args = ap.parse_args()
settings = json.load(open(args.settings, encoding='utf-8-sig'))
sessions = set()


class Portal(BaseHTTPRequestHandler):
    def answer(self, code, body):
        data = json.dumps(body).encode()
        self.send_response(code)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        with open(args.store, 'a', encoding='utf-8') as store:
            store.write(json.dumps({'path': url.path, 'query': q,
                                    'session': self.headers.get('authorization') in sessions}) + '\n')
        if url.path == '/api/portalSession':
            if q.get('appId') != settings['PortalAppId'] or q.get('appSecret') != settings['PortalAppSecret']:
                return self.answer(401, 'Unknown application')
            session = uuid.uuid4().hex
            sessions.add(session)
            return self.answer(200, session)
        if url.path in ('/api/customer/lwLiteConnector/register', '/api/customer/lwLiteConnector/validation'):
            return self.answer(403, 'Connector is not licensed')
        if url.path.startswith('/api/customer/activate/'):
            return self.answer(404, 'Customer Not Found')
        if url.path.startswith('/api/device/verify'):
            return self.answer(404, 'Device Not Found')
        self.answer(404, 'Not found')

    def log_message(self, *a):
        pass


HTTPServer(('127.0.0.1', args.port), Portal).serve_forever()
