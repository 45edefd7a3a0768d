using System;
using App.GsClient;
using Xunit;

namespace App.GsClient.Tests
{
    public class LineBufferTests
    {
        [Fact]
        public void DataPastTheCapacityStartsANewChunkAndAPartialChunkIsHandedOut()
        {
            // Each chunk holds at most 4 chars. Dequeuing hands out chunks, not newline-ended
            // lines, so "abcdef" comes out as "abcd" and "ef".
            LineBuffer buffer = new LineBuffer(4);
            buffer.Write("abc".ToCharArray(), 3);
            buffer.Write("def".ToCharArray(), 3);
            Assert.Equal("abcd", buffer.DequeueLine());
            Assert.Equal("ef", buffer.DequeueLine());
            Assert.False(buffer.HasData);
        }

        [Fact]
        public void ZeroCountEmptyDequeueAndCapacityBelowOneThrow()
        {
            LineBuffer buffer = new LineBuffer(4);
            // A write of zero chars is rejected, not ignored.
            Assert.ThrowsAny<Exception>(() => buffer.Write(new char[4], 0));
            Assert.Throws<InvalidOperationException>(() => buffer.DequeueLine());
            Assert.Throws<ArgumentException>(() => new LineBuffer(0));
        }
    }
}
