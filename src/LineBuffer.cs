using System;
using System.Collections.Generic;
using System.Text;

namespace App.GsClient
{
    /// <summary>
    /// Efficient thread-unsafe add-only buffer of the underlying string queue.
    /// </summary>
    sealed class LineBuffer
    {
        readonly int capacity;
        readonly Queue<string> chunks =
            new Queue<string>();
        readonly StringBuilder builder =
                new StringBuilder();
        public LineBuffer(int capacity)
        {
            if (capacity <= 0)
                throw new ArgumentException(StringResources.GetString(5890));
            this.capacity = capacity;
        }
        /// <summary>
        /// Thread-unsafe addition of new data.
        /// </summary>
        /// <param name="data">Data to add to queue.</param>
        /// <param name="count">The number of <see cref="char"/>s of data to add.</param>
        public void Write(char[] data, int count)
        {
            int remaining = capacity - builder.Length;
            if (remaining < 0) throw new Exception(StringResources.GetString(5849));
            // A full builder is queued first so the new data starts a fresh chunk.
            if (remaining == 0)
            {
                remaining = capacity;
                CompleteChunk();
            }
            // Example: with capacity 8190, 8000 buffered and count 500, 190 chars fill the chunk,
            // it is queued, and 310 start the next. Callers pass at most capacity chars, so the
            // tail fits in one chunk.
            int firstPart = Math.Min(remaining, count);
            // A count of zero throws here.
            if (firstPart <= 0) throw new Exception(StringResources.GetString(5849));
            builder.Append(data, 0, firstPart);
            if (count > firstPart)
            {
                CompleteChunk();
                builder.Append(data, firstPart, count - firstPart);
            }
        }
        /// <summary>
        /// Thread-unsafe dequeue.
        /// </summary>
        /// <remarks>
        /// <see cref="HasData"/>
        /// should be checked before calling this.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the queue is empty.
        /// </exception>
        public string DequeueLine()
        {
            if (!HasData)
                throw new InvalidOperationException();
            // With no completed chunk, the partial text is returned, so chunks can be shorter than
            // capacity and ignore line breaks.
            if (chunks.Count == 0) CompleteChunk();
            return chunks.Dequeue();
        }
        void CompleteChunk()
        {
            chunks.Enqueue(builder.ToString());
            builder.Clear();
        }
        /// <summary>
        /// Gets a boolean value indicating
        /// whether a call to <see cref="DequeueLine"/>
        /// will succeed in returning a string value.
        /// </summary>
        public bool HasData =>
            chunks.Count > 0 || builder.Length > 0;
    }
}
