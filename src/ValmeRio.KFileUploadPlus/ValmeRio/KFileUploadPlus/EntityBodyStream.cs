internal sealed partial class EntityBodyStream {
    // Methods

    /// <summary>
    /// Copies the next bytes of the preloaded body; while it is being read, the position counts
    /// only preloaded bytes, so it is the offset of the next one.
    /// </summary>
    private int ReadPreloaded(byte[] buffer, int offset, int count) {
        int available = checked(this.preloadedBody.Length - (int)this.position);
        if (available > count) {
            available = count;
        }
        if (available <= 0) {
            return 0;
        }
        System.Buffer.BlockCopy(this.preloadedBody, (int)this.position, buffer, offset, available);
        return available;
    }

    /// <summary>
    /// Reads from the connection until count bytes have come or the connection has no more.
    /// </summary>
    private int ReadFromConnection(byte[] buffer, int offset, int count) {
        int total = 0;
        while (total < count) {
            int read = this.innerRequest.ReadEntityBody(buffer, checked(offset + total), checked(count - total));
            if (read <= 0) {
                break;
            }
            total = checked(total + read);
        }
        return total;
    }
}
