PORT ?= 8080

all: src/bin/DevExpress.Web.ASPxEditors.dll

src/bin/DevExpress.Web.ASPxEditors.dll: stubs/ASPxTextBox.cs
	mkdir -p src/bin
	mcs -target:library -r:System.Web -out:$@ $<

run: all
	./serve.sh src $(PORT)

test: all
	bash tests/run.sh

.PHONY: all run test
