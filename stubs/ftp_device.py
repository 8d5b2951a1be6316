#!/usr/bin/python3
"""Stand-in for the recorder's FTP server, on pyftpdlib (Debian's python3-pyftpdlib).

Usage: /usr/bin/python3 stubs/ftp_device.py FOLDER [PORT]
Serves FOLDER on 127.0.0.1 (port 2121 by default), read and write, to the user and
password of src/App.config. Like the recorder, a LIST reply starts with a "total N" line.
"""
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class RecorderFS(AbstractedFS):
    def format_list(self, basedir, listing, ignore_err=True):
        yield ("total %d\r\n" % len(listing)).encode()
        yield from super().format_list(basedir, listing, ignore_err)


authorizer = DummyAuthorizer()
authorizer.add_user("admin", "admin", sys.argv[1], perm="elradfmw")
FTPHandler.authorizer = authorizer
FTPHandler.abstracted_fs = RecorderFS
port = int(sys.argv[2]) if len(sys.argv) > 2 else 2121
FTPServer(("127.0.0.1", port), FTPHandler).serve_forever()
