/*
 * Connects a TCP socket to the host and port in the first two arguments, sends each later argument
 * as UTF-8 text and prints one read of its reply, then disconnects. Run makes each Begin call
 * blocking by waiting on an event that the wrapped callback sets.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class Program
{
    internal static void Run(AsyncCallback callback, Func<AsyncCallback, IAsyncResult> begin)
    {
        ManualResetEvent done = new ManualResetEvent(false);
        // The finally sets the event even when the callback throws, so a throwing callback still
        // releases the wait.
        begin(iar => { try { callback(iar); } finally { done.Set(); } });
        done.WaitOne();
    }

    static void Main(string[] args)
    {
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        Run(myTCP.ConnectCB, cb => socket.BeginConnect(args[0], int.Parse(args[1]), cb, socket));
        if (!socket.Connected)
            return;
        for (int i = 2; i < args.Length; i++)
        {
            byte[] data = Encoding.UTF8.GetBytes(args[i]);
            socket.BeginSend(data, 0, data.Length, SocketFlags.None, myTCP.SendCB, socket);
            StateObject state = new StateObject(socket, 1024);
            int n = state.workSocket.Receive(state.message, 0, state.bufSize, SocketFlags.None);
            Console.WriteLine(Encoding.UTF8.GetString(state.message, 0, n));
        }
        Run(myTCP.DisconnectCB, cb => socket.BeginDisconnect(false, cb, socket));
    }
}
