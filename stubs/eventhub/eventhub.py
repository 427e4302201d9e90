#!/usr/bin/env python3
"""Stand-in for the SolbeRa event hub (EventHubUrl) that CloudDataLogger talks to:
GET  rest/teltarel/session/application?appId=&appSecret=  -> a session id for the app id/secret of appsettings.json, 401 for others
POST rest/teltarel/event           (authorization: session) -> one EventResponse {cid, ecode, emsg} per event received
POST rest/teltarel/ConnectorEvent  (authorization: session) -> the same, for the connector start/stop/heartbeat events
Every event received is appended, one JSON line each, to the store file (--store) with the call it came by.
Usage: python3 eventhub.py --port 5205 --store eventhub.jsonl [--settings path/to/appsettings.json]"""
import argparse, json, os, uuid
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs

here = os.path.dirname(os.path.abspath(__file__))
ap = argparse.ArgumentParser()
ap.add_argument('--port', type=int, default=5205)
ap.add_argument('--store', default='eventhub.jsonl')
ap.add_argument('--settings', default=os.path.join(here, '..', '..', 'SolbeRa.Connect.Service', 'appsettings.json'))
args = ap.parse_args()
settings = json.load(open(args.settings, encoding='utf-8-sig'))
sessions = set()


class Hub(BaseHTTPRequestHandler):
    def answer(self, code, body):
        data = json.dumps(body).encode()
        self.send_response(code)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        q = parse_qs(url.query)
        if url.path != '/rest/teltarel/session/application':
            return self.answer(404, 'Not found')
        if q.get('appId') != [settings['PortalAppId']] or q.get('appSecret') != [settings['PortalAppSecret']]:
            return self.answer(401, 'Unknown application')
        session = uuid.uuid4().hex
        sessions.add(session)
        self.answer(200, session)

    def do_POST(self):
        call = urlparse(self.path).path.rsplit('/', 1)[-1]
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        if call not in ('event', 'ConnectorEvent'):
            return self.answer(404, 'Not found')
        if self.headers.get('authorization') not in sessions:
            return self.answer(401, 'Session expired')
        events = json.loads(body)
        with open(args.store, 'a', encoding='utf-8') as store:
            for e in events:
                store.write(json.dumps({'call': call, 'event': e}) + '\n')
        # ecode 0 (Errors.Successful) and no emsg for an event that carries its time, ecode 1 and the reason otherwise
        self.answer(200, [{'cid': e.get('cid'), 'ecode': 0, 'emsg': None} if e.get('dt') or e.get('occuredAt')
                          else {'cid': e.get('cid'), 'ecode': 1, 'emsg': 'Event has no time'} for e in events])

    def log_message(self, *a):
        pass


HTTPServer(('127.0.0.1', args.port), Hub).serve_forever()
