#!/usr/bin/env python3
"""Stand-in for the wireless module on the far end of the serial line (no device here).

It opens a pseudo-terminal, links its slave at /dev/ttyACM0 (or the path given) and answers
what the program writes, but only while the program's baud rate, read from the slave's
termios, equals its own (9600 at start). Each command ends with CR/LF or a short pause.
Replies end with CRLF: "AT" gives "OK", "+++" gives "ENTERED LOCAL CONTROL MODE", any other
"AT+X" gives "OK+X", anything else no answer. A command that sets a rate (AT+BAUD=r,
AT+UART=r[,...], AT+Br, AT+BAUDn with the codes 1-9, A, B) moves its own rate after the reply.
It logs each command and what it answered.
"""
import os
import re
import select
import signal
import sys
import termios
import tty

RATES = (1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600)
SPEEDS = {getattr(termios, 'B%d' % r): r for r in RATES}
CODES = dict(zip('123456789AB', RATES))
SET_RATE = (re.compile(r'AT\+BAUD=(\d+)$'), re.compile(r'AT\+UART=(\d+)'), re.compile(r'AT\+B(\d+)$'))
SET_CODE = re.compile(r'AT\+BAUD([1-9AB])$')


def reply(command):
    if command == 'AT':
        return 'OK'
    if command == '+++':
        return 'ENTERED LOCAL CONTROL MODE'
    if command.startswith('AT+'):
        return 'OK+' + command[3:]
    return None


def new_rate(command, rate):
    for pattern in SET_RATE:
        match = pattern.match(command)
        if match:
            return int(match.group(1))
    match = SET_CODE.match(command)
    return CODES[match.group(1)] if match else rate


def main():
    path = sys.argv[1] if len(sys.argv) > 1 else '/dev/ttyACM0'
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    rate = 9600
    pending = b''
    try:
        while True:
            ready = select.select([master], [], [], 0.06)[0]
            if ready:
                pending += os.read(master, 4096)
                parts = re.split(rb'[\r\n]', pending)
                commands, pending = parts[:-1], parts[-1]
            else:
                commands, pending = [pending], b''
            for raw in commands:
                command = raw.decode('latin-1').strip()
                if not command:
                    continue
                theirs = SPEEDS.get(termios.tcgetattr(slave)[5])
                if theirs != rate:
                    print('got %r at %s, ignored at %d' % (command, theirs, rate), flush=True)
                    continue
                answer = reply(command)
                print('got %r, answered %r' % (command, answer), flush=True)
                if answer is not None:
                    os.write(master, answer.encode('ascii') + b'\r\n')
                    rate = new_rate(command, rate)
    finally:
        os.remove(path)


if __name__ == '__main__':
    main()
