/*
 * Defines a pluggable wire format for requests, responses, events and disconnect messages, with
 * one implementation built on BinaryFormatter and one on MessagePack. Both frame messages the same
 * way: an operation code goes out as a single raw byte, and every other field goes through the
 * serializer as a separate value in a fixed order. Each Deserialize method reads the fields in
 * exactly the order its Serialize counterpart wrote them. A stream written by one implementation
 * cannot be read by the other, so both ends must use the same class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MessagePack;

namespace BeamNetworking {
    /// <summary>
    /// Holds a decoded reply: its operation code, return code, debug text and byte-keyed
    /// parameters.
    /// </summary>
    public class OperationResponse {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;

        public Dictionary<byte, object> Parameters;

        public OperationResponse() {
            Parameters = new Dictionary<byte, object>();
        }

        /// <summary>
        /// The getter returns null for a missing code, and the setter adds the entry or replaces an
        /// existing one.
        /// </summary>
        public object this[byte parameterCode] {
            get {
                if (Parameters.TryGetValue(parameterCode, out var obj))
                    return obj;
                return null;
            }
            set => Parameters[parameterCode] = value;
        }
    }

    /// <summary>
    /// Each SerializeX method pairs with a DeserializeX method that reads the same fields in the
    /// same order. The byte and int helpers write raw bytes directly to the stream and do not go
    /// through the serializer.
    /// </summary>
    public abstract class IProtocol {
        public abstract string ProtocolType { get; }
        public abstract byte[] VersionBytes { get; }
        public abstract byte DeserializeByte(Stream din);
        public abstract int DeserializeInt(Stream din);

        public abstract DisconnectMessage DeserializeDisconnectMessage(Stream stream);
        public abstract EventData DeserializeEventData(Stream din, EventData target = null);
        public abstract OperationRequest DeserializeOperationRequest(Stream din);
        public abstract OperationResponse DeserializeOperationResponse(Stream stream);

        public abstract void Serialize(Stream dout, object serObject, bool setType = false);
        public abstract void SerializeByte(Stream dout, byte serObject, bool setType = false);
        public abstract void SerializeInt(Stream dout, int serObject, bool setType = false);
        public abstract void SerializeEventData(Stream stream, EventData serObject, bool setType = false);
        public abstract void SerializeOperationRequest(Stream stream, byte operationCode, Dictionary<byte, object> parameters, bool setType = false);
        public abstract void SerializeOperationResponse(Stream stream, OperationResponse serObject, bool setType = false);
    }

    public class BFProtocol : IProtocol {
        public BinaryFormatter bF;
        public BFProtocol() {
            // BinaryFormatter consults the binder to resolve each type name it reads from the
            // stream.
            bF = new BinaryFormatter { Binder = new KnownTypesBinder() };
        }
        
        public override string ProtocolType => "MyProtocol";
        public override byte[] VersionBytes => new byte[1];
        public override byte DeserializeByte(Stream din) {
            return (byte) din.ReadByte();
        }

        /// <summary>
        /// The four bytes are decoded with BitConverter, so they use the machine's byte order, as
        /// SerializeInt does. On a little-endian host, for example, 1 travels as 01 00 00 00.
        /// </summary>
        public override int DeserializeInt(Stream din) {
            var intBytes = new byte[4];
            din.Read(intBytes, 0, 4);
            return BitConverter.ToInt32(intBytes, 0);
        }

        /// <summary>
        /// Reads three formatter objects in the order code, message, parameters. Each cast throws
        /// InvalidCastException if the stream holds another type; the code, for example, must have
        /// been written as a short.
        /// </summary>
        public override DisconnectMessage DeserializeDisconnectMessage(Stream stream) {
            var DM = new DisconnectMessage();
            DM.Code = (short) bF.Deserialize(stream);
            DM.DebugMessage = (string) bF.Deserialize(stream);
            DM.Parameters = (Dictionary<byte, object>) bF.Deserialize(stream);
            return DM;
        }

        public override EventData DeserializeEventData(Stream din, EventData target = null) {
            var ED = new EventData();
            // The default dictionary from the constructor is replaced by the one read from the
            // stream.
            ED.Parameters = (Dictionary<byte, object>) bF.Deserialize(din);
            return ED;
        }

        /// <summary>
        /// Layout: one raw opcode byte followed by a formatter-serialized parameter dictionary,
        /// matching SerializeOperationRequest.
        /// </summary>
        public override OperationRequest DeserializeOperationRequest(Stream stream) {
            var OR = new OperationRequest();
            OR.OperationCode = DeserializeByte(stream);
            OR.Parameters = (Dictionary<byte, object>) bF.Deserialize(stream);
            return OR;
        }

        /// <summary>
        /// Layout: a raw opcode byte, then the return code, the debug message and the parameters as
        /// three formatter objects, in the order SerializeOperationResponse writes them.
        /// </summary>
        public override OperationResponse DeserializeOperationResponse(Stream stream) {
            var OR = new OperationResponse();
            OR.OperationCode = DeserializeByte(stream);
            OR.ReturnCode = (short) bF.Deserialize(stream);
            OR.DebugMessage = (string) bF.Deserialize(stream);
            OR.Parameters = (Dictionary<byte, object>) bF.Deserialize(stream);
            return OR;
        }

        public override void Serialize(Stream dout, object serObject, bool setType = false) {
            bF.Serialize(dout, serObject);
        }

        public override void SerializeByte(Stream dout, byte serObject, bool setType = false) {
            dout.WriteByte(serObject);
        }

        public override void SerializeInt(Stream dout, int serObject, bool setType = false) {
            dout.Write(BitConverter.GetBytes(serObject), 0, 4);
        }

        public override void SerializeEventData(Stream stream, EventData serObject, bool setType = false) {
            // Only the dictionary is written. The key fields are not, so a receiver looks up code,
            // sender and custom data under its own EventData key values (244, 254 and 245 by
            // default).
            bF.Serialize(stream, serObject.Parameters);
        }

        public override void SerializeOperationRequest(Stream stream, byte operationCode, Dictionary<byte, object> parameters, bool setType = false) {
            SerializeByte(stream, operationCode);
            bF.Serialize(stream, parameters);
        }

        public override void SerializeOperationResponse(Stream stream, OperationResponse serObject, bool setType = false) {
            SerializeByte(stream, serObject.OperationCode);
            bF.Serialize(stream, serObject.ReturnCode);
            bF.Serialize(stream, serObject.DebugMessage);
            bF.Serialize(stream, serObject.Parameters);
        }
    }

    /// <summary>
    /// Uses the same framing as BFProtocol, but each non-byte field is encoded with MessagePack
    /// instead of BinaryFormatter.
    /// </summary>
    public class MPProtocol : IProtocol {
        
        public override string ProtocolType => "MyProtocol";
        public override byte[] VersionBytes => new byte[1];

        public override byte DeserializeByte(Stream din) {
            return (byte) din.ReadByte();
        }

        public override int DeserializeInt(Stream din) {
            var intBytes = new byte[4];
            din.Read(intBytes, 0, 4);
            return BitConverter.ToInt32(intBytes, 0);
        }

        public override DisconnectMessage DeserializeDisconnectMessage(Stream stream) {
            var DM = new DisconnectMessage();
            // The three reads mirror the code, message and parameters order used for disconnect
            // messages.
            DM.Code = MessagePackSerializer.Deserialize<short>(stream);
            DM.DebugMessage = MessagePackSerializer.Deserialize<string>(stream);
            DM.Parameters = MessagePackSerializer.Deserialize<Dictionary<byte, object>>(stream);
            return DM;
        }

        public override EventData DeserializeEventData(Stream din, EventData target = null) {
            var ED = new EventData();
            ED.Parameters = MessagePackSerializer.Deserialize<Dictionary<byte, object>>(din);
            return ED;
        }

        public override OperationRequest DeserializeOperationRequest(Stream stream) {
            var OR = new OperationRequest();
            // The opcode is a raw byte outside MessagePack, so it must be consumed before the
            // dictionary is decoded.
            OR.OperationCode = DeserializeByte(stream);
            OR.Parameters = MessagePackSerializer.Deserialize<Dictionary<byte, object>>(stream);
            return OR;
        }

        public override OperationResponse DeserializeOperationResponse(Stream stream) {
            var OR = new OperationResponse();
            OR.OperationCode = DeserializeByte(stream);
            OR.ReturnCode = MessagePackSerializer.Deserialize<short>(stream);
            OR.DebugMessage = MessagePackSerializer.Deserialize<string>(stream);
            OR.Parameters = MessagePackSerializer.Deserialize<Dictionary<byte, object>>(stream);
            return OR;
        }

        public override void Serialize(Stream dout, object serObject, bool setType = false) {
            // The runtime type of serObject selects the formatter, so a null serObject throws
            // NullReferenceException at GetType.
            MessagePackSerializer.Serialize(serObject.GetType(), dout, serObject);
        }

        public override void SerializeByte(Stream dout, byte serObject, bool setType = false) {
            dout.WriteByte(serObject);
        }

        public override void SerializeInt(Stream dout, int serObject, bool setType = false) {
            dout.Write(BitConverter.GetBytes(serObject), 0, 4);
        }

        public override void SerializeEventData(Stream stream, EventData serObject, bool setType = false) {
            // As in BFProtocol, only the parameter dictionary goes on the wire.
            MessagePackSerializer.Serialize<Dictionary<byte,object>>(stream, serObject.Parameters);
        }

        public override void SerializeOperationRequest(Stream stream, byte operationCode, Dictionary<byte, object> parameters, bool setType = false) {
            SerializeByte(stream, operationCode);
            MessagePackSerializer.Serialize<Dictionary<byte,object>>(stream, parameters);
        }

        public override void SerializeOperationResponse(Stream stream, OperationResponse serObject, bool setType = false) {
            SerializeByte(stream, serObject.OperationCode);
            MessagePackSerializer.Serialize(serObject.ReturnCode.GetType(), stream, serObject.ReturnCode);
            MessagePackSerializer.Serialize(typeof(string), stream, serObject.DebugMessage);
            // A null Parameters throws here at GetType before anything is written for it.
            MessagePackSerializer.Serialize(serObject.Parameters.GetType(), stream, serObject.Parameters);
        }
    }

    /// <summary>
    /// Holds a decoded request; the constructor's empty dictionary is replaced when the request is
    /// read from a stream.
    /// </summary>
    public class OperationRequest {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
        public OperationRequest() {
            Parameters = new Dictionary<byte, object>();
        }
    }
}
