/*
 * Holds one protobuf message with four string fields (Key, Type, Name and Path) and converts it to
 * and from the protobuf binary format. Parsing runs through Parser and InternalMergeFrom, and
 * writing runs through WriteTo and InternalWriteTo. CalculateSize must count exactly the bytes
 * that InternalWriteTo emits. An empty string is the default for each field and is never written.
 * Tags this type does not recognize are kept in _unknownFields and written back after the known
 * fields, so a parse-and-write round trip keeps them.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Ccgrpc {
    public sealed class FunctionCommand : IMessage<FunctionCommand>, IMessage, IEquatable<FunctionCommand>, IDeepCloneable<FunctionCommand>, IBufferMessage {
        private static readonly MessageParser<FunctionCommand> _parser = new MessageParser<FunctionCommand>(() => new FunctionCommand());
        /// <summary>
        /// Stays null until parsing, merging or copying brings in unrecognized fields, and every
        /// use checks for null.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// Each wire tag is the field number shifted left three bits, plus wire type 2 for
        /// length-delimited strings. For example, Path gives 4 &lt;&lt; 3 | 2 = 34.
        /// </summary>
        public const int KeyFieldNumber = 1;
        public const int TypeFieldNumber = 2;
        public const int NameFieldNumber = 3;
        public const int PathFieldNumber = 4;

        /// <summary>
        /// Fields start as empty strings, not null, so the Length checks below need no null test,
        /// and the setters keep that rule.
        /// </summary>
        private string key_ = "";
        private string type_ = "";
        private string name_ = "";
        private string path_ = "";

        [DebuggerNonUserCode]
        public static MessageParser<FunctionCommand> Parser => _parser;

        [DebuggerNonUserCode]
        public static MessageDescriptor Descriptor => CcgrpcReflection.Descriptor.MessageTypes[5];

        [DebuggerNonUserCode]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        public FunctionCommand() {
        }

        [DebuggerNonUserCode]
        public FunctionCommand(FunctionCommand other) : this() {
            key_ = other.key_;
            type_ = other.type_;
            name_ = other.name_;
            path_ = other.path_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        public FunctionCommand Clone() {
            return new FunctionCommand(this);
        }

        [DebuggerNonUserCode]
        public string Key {
            get { return key_; }
            // A null value throws ArgumentNullException, so assign an empty string to clear the
            // field.
            set { key_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        public string Type {
            get { return type_; }
            set { type_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        public string Name {
            get { return name_; }
            set { name_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        public string Path {
            get { return path_; }
            set { path_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        public override bool Equals(object other) {
            return Equals(other as FunctionCommand);
        }

        [DebuggerNonUserCode]
        public bool Equals(FunctionCommand other) {
            if(ReferenceEquals(other, null))
                return false;
            if(ReferenceEquals(other, this))
                return true;
            if(Key != other.Key)
                return false;
            if(Type != other.Type)
                return false;
            if(Name != other.Name)
                return false;
            if(Path != other.Path)
                return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public override int GetHashCode() {
            // Starts at 1 and XORs in each non-empty field, so a message with every field empty
            // hashes to 1.
            int hash = 1;
            if(Key.Length != 0)
                hash ^= Key.GetHashCode();
            if(Type.Length != 0)
                hash ^= Type.GetHashCode();
            if(Name.Length != 0)
                hash ^= Name.GetHashCode();
            if(Path.Length != 0)
                hash ^= Path.GetHashCode();
            if(_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        public void WriteTo(CodedOutputStream output) {
            // Hands off to the buffer-based InternalWriteTo through WriteRawMessage.
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            // Fields go out in field-number order, and empty ones are skipped, so a default
            // message writes zero bytes. Tag 10 marks field 1 as a length-delimited value.
            if(Key.Length != 0) {
                output.WriteRawTag(10);
                output.WriteString(Key);
            }
            if(Type.Length != 0) {
                output.WriteRawTag(18);
                output.WriteString(Type);
            }
            if(Name.Length != 0) {
                output.WriteRawTag(26);
                output.WriteString(Name);
            }
            if(Path.Length != 0) {
                output.WriteRawTag(34);
                output.WriteString(Path);
            }
            if(_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        public int CalculateSize() {
            // Each non-empty field costs one tag byte, a length prefix and its UTF-8 bytes, so Key
            // = "abc" adds 1 + 1 + 3 = 5. The tag fits in one byte because every field number is
            // below 16.
            int size = 0;
            if(Key.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Key);
            if(Type.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Type);
            if(Name.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Name);
            if(Path.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Path);
            if(_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        public void MergeFrom(FunctionCommand other) {
            if(other == null)
                return;
            if(other.Key.Length != 0)
                Key = other.Key;
            if(other.Type.Length != 0)
                Type = other.Type;
            if(other.Name.Length != 0)
                Name = other.Name;
            if(other.Path.Length != 0)
                Path = other.Path;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while((tag = input.ReadTag()) != 0) {
                switch(tag) {
                    case 10:
                        Key = input.ReadString();
                        break;
                    case 18:
                        Type = input.ReadString();
                        break;
                    case 26:
                        Name = input.ReadString();
                        break;
                    case 34:
                        Path = input.ReadString();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
