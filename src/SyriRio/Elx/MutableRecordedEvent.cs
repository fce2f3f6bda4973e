/*
 * Gives a recorded event value equality: two instances are equal when both their Reid and DeviceId
 * match, and the hash code is built from the same two properties. Both properties are settable, so
 * an instance's equality and hash change whenever either one is reassigned.
 */
namespace SyriRio.Elx
{
    public class MutableRecordedEvent : IRecordedEvent, System.IEquatable<MutableRecordedEvent>
    {
        public bool Equals(MutableRecordedEvent other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Static object.Equals lets two null Reid values count as equal, and string.Equals
            // does the same for null DeviceId values.
            return Equals(Reid, other.Reid) && string.Equals(DeviceId, other.DeviceId);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type check, so a subclass instance never equals a base instance
            // even when the properties match.
            if (obj.GetType() != GetType()) return false;
            return Equals((MutableRecordedEvent)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // A null property contributes 0, so an event with both properties null hashes to
                // 0.
                return ((Reid != null ? Reid.GetHashCode() : 0) * 397) ^ (DeviceId != null ? DeviceId.GetHashCode() : 0);
            }
        }

        public static bool operator ==(MutableRecordedEvent left, MutableRecordedEvent right) {
            return Equals(left, right);
        }

        public static bool operator !=(MutableRecordedEvent left, MutableRecordedEvent right) {
            return !Equals(left, right);
        }

        public Reid Reid { get; set; }

        public string DeviceId { get; set; }
    }
}
