#!/usr/bin/python3
# Stand-in for the Delta DVP SE PLC: a Modbus TCP device (Debian's python3-pymodbus server) whose coils,
# discrete inputs, holding registers and input registers are read from a JSON data file at every request,
# so a run can change them while the program runs. Addresses start at 0.
# File: {"coils": [0, 1], "inputs": [1], "holding": [12, 0], "input_registers": []}
# Start: /usr/bin/python3 stubs/DeltaPlc/delta_plc.py <port> <data file>
import json
import sys
from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartTcpServer


class FileBlock(ModbusSequentialDataBlock):
    def __init__(self, path, key):
        super().__init__(0, [0] * 65536)
        self.path, self.key = path, key

    def getValues(self, address, count=1):
        with open(self.path, encoding="utf-8") as file:
            values = [int(v) for v in json.load(file).get(self.key, [])]
        values = (values + [0] * (address + count))[address : address + count]
        return [bool(v) for v in values] if self.key in ("coils", "inputs") else values


port, path = int(sys.argv[1]), sys.argv[2]
slave = ModbusSlaveContext(co=FileBlock(path, "coils"), di=FileBlock(path, "inputs"),
                           hr=FileBlock(path, "holding"), ir=FileBlock(path, "input_registers"), zero_mode=True)
StartTcpServer(context=ModbusServerContext(slaves=slave, single=True), address=("127.0.0.1", port))
