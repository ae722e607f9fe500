all:
	mkdir -p src/bin
	mcs -t:library -out:src/bin/WxPayAPI.dll -r:System.Web -r:System.Web.Extensions $$(find src -name '*.cs')

start: all
	python3 stubs/wxpay.py 8091 YOUR_API_KEY & nginx -p . -c stubs/nginx.conf & WXPAY_API=http://127.0.0.1:8091 fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000

test: all
	bash tests/run
