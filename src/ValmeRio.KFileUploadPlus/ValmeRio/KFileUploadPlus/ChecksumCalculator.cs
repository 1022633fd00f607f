using System.Runtime.CompilerServices;

internal static partial class ChecksumCalculator {
    // Nested Types
    private sealed partial class ChecksumState {
        // Methods

        /// <summary>
        /// The stored checksum: the high half in high, the low half in low.
        /// </summary>
        internal long GetChecksum() {
            return (((long)this.high) << 32) | (uint)this.low;
        }

        internal void SetChecksum(long value) {
            this.low = (int)value;
            this.high = (int)(value >> 32);
        }
    }

    private sealed partial class ModuleAnchor {
        // Methods
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static int GetModuleToken() {
            return typeof(ModuleAnchor).Module.MetadataToken;
        }
    }

    private sealed partial class SeedProvider {
        // Methods
        internal static int GetTypeToken() {
            return GetToken(typeof(SeedProvider));
        }
    }

    /// <summary>
    /// Combines two values by exclusive or, addition or multiplication.
    /// </summary>
    private static class Arithmetic {
        // Methods
        internal static int Xor(int first, int second) {
            return first ^ second;
        }

        internal static int Add(int first, int second) {
            return unchecked(first + second);
        }

        internal static int Multiply(int first, int second) {
            return unchecked(first * second);
        }
    }
}
