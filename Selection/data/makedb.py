# Makes an encrypted database from SQL text, through the same SQLite library the program opens it with.
# usage: python3 makedb.py <libsqlite3mc.so> <file.edb> <password> < file.sql
import ctypes, sys

lib = ctypes.CDLL(sys.argv[1])
db = ctypes.c_void_p()
if lib.sqlite3_open(sys.argv[2].encode(), ctypes.byref(db)):
    sys.exit("cannot open " + sys.argv[2])
key = sys.argv[3].encode()
lib.sqlite3_key(db, key, len(key))
error = ctypes.c_char_p()
if lib.sqlite3_exec(db, sys.stdin.read().encode(), None, None, ctypes.byref(error)):
    sys.exit(sys.argv[2] + ": " + error.value.decode())
lib.sqlite3_close(db)
