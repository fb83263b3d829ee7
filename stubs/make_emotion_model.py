#!/usr/bin/env python3
"""Writes src/emotion13.onnx, a stand-in for the trained emotion network.

The real model is not in the repository. This one has its shape: input 1x1x64x64 (a gray
picture), output 1x8 scores in the order of ChartConnectAI.emotionTable. The scores are computed
from the picture: Flatten, then one Gemm whose fixed weights make score k the mean brightness of
the k-th band of eight rows. ONNX is protobuf; the few fields needed are written by hand.
"""
import os
import struct

SIDE, EMOTIONS = 64, 8


def varint(n):
    out = bytearray()
    while True:
        byte, n = n & 0x7F, n >> 7
        out.append(byte | (0x80 if n else 0))
        if not n:
            return bytes(out)


def field(number, value):
    """A protobuf field: int is a varint, bytes/str are length-delimited."""
    if isinstance(value, int):
        return varint(number << 3) + varint(value)
    data = value.encode() if isinstance(value, str) else value
    return varint(number << 3 | 2) + varint(len(data)) + data


def tensor(name, dims, values):
    raw = struct.pack(f"<{len(values)}f", *values)
    return b"".join(field(1, d) for d in dims) + field(2, 1) + field(8, name) + field(9, raw)


def value_info(name, dims):
    shape = b"".join(field(1, field(1, d)) for d in dims)
    return field(1, name) + field(2, field(1, field(1, 1) + field(2, shape)))


def node(op, inputs, outputs):
    return b"".join(field(1, i) for i in inputs) + b"".join(field(2, o) for o in outputs) + field(4, op)


band = SIDE * SIDE // EMOTIONS
weights = [1.0 / band if pixel // band == k else 0.0 for pixel in range(SIDE * SIDE) for k in range(EMOTIONS)]
graph = (field(1, node("Flatten", ["input"], ["flat"]))
         + field(1, node("Gemm", ["flat", "weights", "bias"], ["scores"]))
         + field(2, "emotion_stand_in")
         + field(5, tensor("weights", [SIDE * SIDE, EMOTIONS], weights))
         + field(5, tensor("bias", [EMOTIONS], [0.0] * EMOTIONS))
         + field(11, value_info("input", [1, 1, SIDE, SIDE]))
         + field(12, value_info("scores", [1, EMOTIONS])))
model = field(1, 8) + field(2, "make_emotion_model.py") + field(7, graph) + field(8, field(2, 13))

path = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "emotion13.onnx")
with open(path, "wb") as f:
    f.write(model)
