/*
 * Exercises the serial transport under BasicDevice: request queueing, reply timeout, retries, CRC
 * rejection and its callbacks. Open builds the device with the timeout and retry count each test
 * needs. It hooks handlers that record the last reply and request and set the events the test
 * waits on. Each test creates its fault through the slave's DropNext, CorruptNext or ReplyDelayMs
 * settings before calling Open.
 */
using System;
using System.Threading;
using Devices;
using Modbus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 004_Modbus's serial transport, through BasicDevice, against the slave stand-in on a
    /// pseudo-terminal (a port that GetPortNames does not list).
    /// </summary>
    public class ModbusTransportTests : IDisposable
    {
        readonly ModbusSlave _slave = new ModbusSlave();
        /// <summary>
        /// Not readonly because it is created in Open. It stays null in a test that never opens,
        /// which is why Dispose checks for null.
        /// </summary>
        BasicDevice _device;
        readonly ManualResetEventSlim _received = new ManualResetEventSlim();
        readonly ManualResetEventSlim _nonReceived = new ManualResetEventSlim();
        /// <summary>
        /// Written by the callback and read only after _received has been waited on.
        /// </summary>
        Message _reply, _request;

        void Open(int timeOut, int retries)
        {
            _device = new BasicDevice(_slave.Address, _slave.PortName, 9600, timeOut, retries);
            Assert.True(_device.Connect());
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += (reply, request) => { _reply = reply; _request = request; _received.Set(); };
            _device.ConnectionInstance.Callbacks.MessageNonRecievedEvent += msg => _nonReceived.Set();
        }

        public void Dispose()
        {
            _device?.Disconnect();
            _slave.Dispose();
        }

        [Fact]
        public void Reply_ReachesTheCallbackWithItsRequest()
        {
            _slave.Registers[4] = 0x1234;
            _slave.Registers[5] = 0xABCD;
            Open(2000, 5);

            _device.C3_ReadHoldingRegister(4, 2);

            Assert.True(_received.Wait(10000));
            // The reply data is byte count 4, then each register high byte first.
            Assert.Equal(new byte[] { 4, 0x12, 0x34, 0xAB, 0xCD }, _reply.Data);
            // The request passed along with the reply is the one it answers: start register 4,
            // count 2.
            Assert.Equal(new byte[] { 0, 4, 0, 2 }, _request.Data);
        }

        [Fact]
        public void Unanswered_IsSentRetryCountTimesMoreThenTheNextCommandGoes()
        {
            // Five drops against 2 retries: the first read is sent 3 times, goes unanswered and is
            // reported as not received. The second read is dropped twice and answered on its third
            // send, so 6 requests are made and the reply is for register 1.
            _slave.DropNext = 5;
            Open(200, 2);

            _device.C3_ReadHoldingRegister(0, 1);
            _device.C3_ReadHoldingRegister(1, 1);

            Assert.True(_nonReceived.Wait(10000));
            Assert.True(_received.Wait(10000));
            Assert.Equal(new byte[] { 0, 1, 0, 1 }, _request.Data);
            Assert.Equal(6, _slave.RequestCount);
        }

        [Fact]
        public void TimeOut_CountsFromTheSendNotFromConnect()
        {
            // With a 600 ms reply delay and a 1200 ms timeout, a timer started at Connect would
            // expire (900 + 600 = 1500 ms), while counted from the send only 600 ms pass.
            _slave.ReplyDelayMs = 600;
            Open(1200, 0);
            Thread.Sleep(900);

            _device.C3_ReadHoldingRegister(0, 1);

            Assert.True(_received.Wait(10000));
            Assert.False(_nonReceived.IsSet);
        }

        [Fact]
        public void FrameFailingTheCrc_IsDiscardedAndTheRetryAnswered()
        {
            // With a 500 ms timeout, the corrupted first reply fails its CRC and is dropped, the
            // wait runs out, and the resend is answered, giving 2 requests.
            _slave.CorruptNext = 1;
            Open(500, 2);

            _device.C3_ReadHoldingRegister(0, 1);

            Assert.True(_received.Wait(10000));
            Assert.Equal(2, _slave.RequestCount);
        }

        [Fact]
        public void ThrowingHandler_DoesNotStallTheQueue()
        {
            Open(2000, 5);
            int calls = 0;
            // A second handler next to the one from Open, which throws on its first call only.
            _device.ConnectionInstance.Callbacks.MessageRecievedEvent += (reply, request) =>
            {
                if (Interlocked.Increment(ref calls) == 1) throw new InvalidOperationException();
            };

            _device.C3_ReadHoldingRegister(0, 1);
            _device.C3_ReadHoldingRegister(1, 1);

            // Interlocked and Volatile are used because the handler runs off the test thread.
            // Reaching 2 calls means the second command still got its reply after the throw.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref calls) == 2, 10000));
        }

        [Fact]
        public void ExceptionReply_AfterTheTimeOut_IsReported()
        {
            var error = new ManualResetEventSlim();
            Message errorReply = null;
            // Replies come 250 ms late against a 100 ms timeout with no retries, so the request is
            // first reported as not received and the reply arrives afterwards.
            _slave.ReplyDelayMs = 250;
            Open(100, 0);
            _device.ConnectionInstance.Callbacks.MessageRecievedErrorEvent += msg => { errorReply = msg; error.Set(); };

            _device.C_Custom(0x55, new byte[] { 0 });

            Assert.True(_nonReceived.Wait(10000));
            Assert.True(error.Wait(10000));
            Assert.Equal(0x55, errorReply.Command);
            // Exception code 1 is the Modbus code for an illegal function, and Command holds the
            // function as sent.
            Assert.Equal(1, errorReply.Data[0]);
        }
    }
}
