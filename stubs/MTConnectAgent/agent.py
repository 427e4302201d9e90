#!/usr/bin/env python3
# Stand-in for the MTConnect agent of a Haas machine: serves /probe (MTConnectDevices) and /current
# (MTConnectStreams) over HTTP from a data file that is read again on every request, so a run can edit it
# while the program runs. Data file: one data item a line, "id category TYPE value" (category SAMPLE or EVENT;
# value may hold spaces; lines starting with # are skipped), e.g. "rstat EVENT EXECUTION ACTIVE".
# Usage: python3 agent.py <port> <data file>   (listens on 127.0.0.1 only)
import sys, time
from datetime import datetime, timezone
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape, quoteattr

PORT, DATA = int(sys.argv[1]), sys.argv[2]
INSTANCE = int(time.time())
DEVICE = "haas"
ASSETS = ' assetBufferSize="1024" assetCount="0"'
sequence, last = 0, {}  # a new sequence number for every value that changed since the last request


def read_items():
    items = []
    with open(DATA) as f:
        for line in f:
            parts = line.split(None, 3)
            if len(parts) >= 3 and not parts[0].startswith("#"):
                items.append((parts[0], parts[1].upper(), parts[2].upper(), parts[3].strip() if len(parts) > 3 else "UNAVAILABLE"))
    return items


def header(now, extra=""):
    return (f'<Header creationTime="{now}" sender="127.0.0.1" instanceId="{INSTANCE}" version="1.3.0" '
            f'bufferSize="131072"{extra}/>')


def probe(items, now):
    data_items = "".join(f'<DataItem id={quoteattr(i)} category="{c}" type="{t}"/>' for i, c, t, _ in items)
    return (f'<?xml version="1.0" encoding="UTF-8"?>\n<MTConnectDevices xmlns="urn:mtconnect.org:MTConnectDevices:1.3">'
            f'{header(now, ASSETS)}<Devices><Device id="{DEVICE}" name="{DEVICE}" uuid="{DEVICE}-1">'
            f'<Components><Controller id="ctrl" name="controller"><DataItems>{data_items}</DataItems></Controller>'
            f'</Components></Device></Devices></MTConnectDevices>')


def current(items, now):
    global sequence
    groups = {"SAMPLE": [], "EVENT": []}
    for i, c, t, v in items:
        if last.get(i, (None,))[0] != v:
            sequence += 1
            last[i] = (v, sequence)
        element = "".join(w.capitalize() for w in t.split("_"))
        groups.get(c, []).append(
            f'<{element} dataItemId={quoteattr(i)} timestamp="{now}" sequence="{last[i][1]}">{escape(v)}</{element}>')
    body = "".join(f"<{name}>{''.join(groups[c])}</{name}>" for c, name in
                   (("SAMPLE", "Samples"), ("EVENT", "Events")) if groups[c])
    seq = f' firstSequence="1" lastSequence="{sequence}" nextSequence="{sequence + 1}"'
    return (f'<?xml version="1.0" encoding="UTF-8"?>\n<MTConnectStreams xmlns="urn:mtconnect.org:MTConnectStreams:1.3">'
            f'{header(now, seq)}<Streams><DeviceStream name="{DEVICE}" uuid="{DEVICE}-1">'
            f'<ComponentStream component="Controller" name="controller" componentId="ctrl">{body}</ComponentStream>'
            f'</DeviceStream></Streams></MTConnectStreams>')


class Agent(BaseHTTPRequestHandler):
    def do_GET(self):
        now = datetime.now(timezone.utc).strftime("%Y-%m-%dT%H:%M:%S.%fZ")
        path = self.path.split("?")[0].rstrip("/")
        if path == "/probe":
            status, xml = 200, probe(read_items(), now)
        elif path == "/current":
            status, xml = 200, current(read_items(), now)
        else:
            status, xml = 404, ('<?xml version="1.0" encoding="UTF-8"?>\n<MTConnectError xmlns="urn:mtconnect.org:MTConnectError:1.3">'
                                f'{header(now)}<Errors><Error errorCode="UNSUPPORTED">{escape(self.path)}</Error></Errors></MTConnectError>')
        body = xml.encode()
        self.send_response(status)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


print(f"MTConnect agent stand-in on http://127.0.0.1:{PORT} from {DATA}", flush=True)
ThreadingHTTPServer(("127.0.0.1", PORT), Agent).serve_forever()
