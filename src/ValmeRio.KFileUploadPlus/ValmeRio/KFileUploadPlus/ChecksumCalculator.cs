using System.Runtime.CompilerServices;

internal static partial class ChecksumCalculator {
    // Nested Types
    private sealed partial class ChecksumState {
        // Methods

        /// <summary>
        /// The stored checksum: the high half in bs, the low half in br.
        /// </summary>
        internal long bt() {
            return (((long)this.bs) << 32) | (uint)this.br;
        }

        internal void bt(long value) {
            this.br = (int)value;
            this.bs = (int)(value >> 32);
        }
    }

    private sealed partial class ModuleAnchor {
        // Methods
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static int bx() {
            return typeof(ModuleAnchor).Module.MetadataToken;
        }
    }

    private sealed partial class SeedProvider {
        // Methods
        internal static int cc() {
            return GetToken(typeof(SeedProvider));
        }
    }

    /// <summary>
    /// Combines two values: bu by exclusive or, bv by addition, bw by multiplication.
    /// </summary>
    private static class n {
        // Methods
        internal static int bu(int first, int second) {
            return first ^ second;
        }

        internal static int bv(int first, int second) {
            return unchecked(first + second);
        }

        internal static int bw(int first, int second) {
            return unchecked(first * second);
        }
    }
}
