# Payment server stand-in (billing; never reports a payment): python3 stubs/wxpay.py PORT KEY
import hashlib, re, sys, uuid
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        order = dict(re.findall(r'<(\w+)><!\[CDATA\[(.*?)]]>', self.rfile.read(int(self.headers['Content-Length'])).decode()))
        reply = {'appid': order['appid'], 'mch_id': order['mch_id'], 'nonce_str': uuid.uuid4().hex,
                 'prepay_id': 'wx' + uuid.uuid4().hex, 'result_code': 'SUCCESS', 'return_code': 'SUCCESS'}
        text = ''.join(f'{k}={v}&' for k, v in sorted(reply.items()) if v)
        reply['sign'] = hashlib.md5((text + 'key=' + sys.argv[2]).encode()).hexdigest().upper()
        self.send_response(200)
        self.end_headers()
        self.wfile.write(f"<xml>{''.join(f'<{k}><![CDATA[{v}]]></{k}>' for k, v in reply.items())}</xml>".encode())


HTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
