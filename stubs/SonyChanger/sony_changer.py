#!/usr/bin/env python3
"""Stand-in for the Sony disc changer (CX777ES, CX7000ES) on its RS-232 line, and on TCP.

Reads frames 02 LEN DEV CMD DATA... CHK from the changer's end of the socat pseudo-terminal pair and,
with --tcp, from clients of 127.0.0.1:PORT. A frame whose bytes from LEN to CHK sum to 0 mod 256 gets
ACK (0xFD), any other NAK (0xFE); while the file DIR/nak exists every frame gets NAK. The model-name
request (CMD 0xA0) gets ACK then the frame 02 LEN DEV A0 NAME CHK. Every frame received is appended
to DIR/record.txt in hex, one per line. Started by changer.sh, which makes the pty pair.
Usage: sony_changer.py DIR [--tcp PORT]   (PORT 0 takes a free port; the one used goes to DIR/tcp_port)
"""
import os, select, socket, sys, threading, tty

ACK, NAK, MODEL_NAME_REQ = 0xFD, 0xFE, 0xA0
state = sys.argv[1]
lock = threading.Lock()


def answer(frame):
    """Records one frame and returns the reply bytes."""
    with lock:
        with open(os.path.join(state, "record.txt"), "a") as rec:
            rec.write(frame.hex(" ").upper() + "\n")
    if os.path.exists(os.path.join(state, "nak")) or sum(frame[1:]) & 0xFF:
        return bytes([NAK])
    if len(frame) > 4 and frame[3] == MODEL_NAME_REQ:
        body = bytes([frame[2], MODEL_NAME_REQ]) + (b"CX777ES" if frame[2] == 0xD0 else b"CX7000ES")
        body = bytes([len(body)]) + body
        return bytes([ACK, 0x02]) + body + bytes([-sum(body) & 0xFF])
    return bytes([ACK])


def feed(buf):
    """Takes the complete frames off the front of buf and returns the replies to them."""
    out = b""
    while buf:
        if buf[0] != 0x02:
            del buf[0]
        elif len(buf) < 2 or len(buf) < buf[1] + 3:
            break
        else:
            frame = bytes(buf[:buf[1] + 3])
            del buf[:buf[1] + 3]
            out += answer(frame)
    return out


def serve_serial(fd):
    buf = bytearray()
    while True:
        # A frame left unfinished for half a second is dropped, so it cannot spoil the next one.
        if not select.select([fd], [], [], 0.5)[0]:
            buf.clear()
            continue
        buf += os.read(fd, 256)
        reply = feed(buf)
        if reply:
            os.write(fd, reply)


def serve_tcp(server):
    while True:
        conn = server.accept()[0]
        threading.Thread(target=serve_client, args=(conn,), daemon=True).start()


def serve_client(conn):
    buf = bytearray()
    with conn:
        while data := conn.recv(256):
            buf += data
            reply = feed(buf)
            if reply:
                conn.sendall(reply)


fd = os.open(os.path.join(state, "changer"), os.O_RDWR | os.O_NOCTTY)
tty.setraw(fd)
if "--tcp" in sys.argv:
    server = socket.create_server(("127.0.0.1", int(sys.argv[sys.argv.index("--tcp") + 1])))
    with open(os.path.join(state, "tcp_port"), "w") as f:
        f.write(str(server.getsockname()[1]))
    threading.Thread(target=serve_tcp, args=(server,), daemon=True).start()
open(os.path.join(state, "ready"), "w").close()
serve_serial(fd)
