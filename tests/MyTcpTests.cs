/*
 * Tests the myTCP callbacks against a loopback TcpListener on a port the system picks, with
 * Program.Run waiting for each asynchronous call. xUnit builds a new instance per test, so each
 * test gets its own listener and socket. Error paths are checked by finding the message box
 * captioned with the callback's name and closing it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class MyTcpTests
{
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

    void Connect(bool listening)
    {
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Stopping after reading the port leaves nothing listening there, so the connect is
        // refused.
        if (!listening)
            listener.Stop();
        Program.Run(myTCP.ConnectCB, cb => s.BeginConnect(IPAddress.Loopback, port, cb, s));
    }

    [Fact]
    public void ConnectSendAndReceive()
    {
        Connect(true);
        Socket peer = listener.AcceptSocket();
        s.BeginSend(new byte[1], 0, 1, SocketFlags.None, myTCP.SendCB, s);
        Assert.Equal(1, peer.Receive(new byte[9]));
        peer.Send(new byte[] { 9 });
        StateObject state = new StateObject(s, 16);
        Assert.Equal(1, state.workSocket.Receive(state.message, 0, state.bufSize, SocketFlags.None));
        Assert.Equal(9, state.message[0]);
        // A zero linger makes Close reset the connection, so the next send fails and the SendCB
        // box is expected.
        peer.LingerState = new LingerOption(true, 0);
        peer.Close();
        s.Poll(-1, SelectMode.SelectRead);
        s.BeginSend(new byte[1], 0, 1, SocketFlags.None, myTCP.SendCB, s);
        CloseBox("SendCB");
    }

    [Fact]
    public void DisconnectClosesSocket()
    {
        Connect(true);
        Program.Run(myTCP.DisconnectCB, cb => s.BeginDisconnect(false, cb, s));
        Assert.Throws<ObjectDisposedException>(() => s.Available);
    }

    void CloseBox(string caption)
    {
        Form box = null;
        // Polls up to 100 times at 100 ms steps, about ten seconds in all.
        for (int i = 0; i < 100 && box == null; i++, Thread.Sleep(100))
            box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption);
        Assert.NotNull(box);
        box.Invoke(new Action(box.Close));
    }

    [Fact]
    public void RefusedConnectShowsBox()
    {
        Thread connect = new Thread(() => Connect(false)) { IsBackground = true };
        connect.Start();
        CloseBox("ConnectCB");
        Assert.True(connect.Join(10000));
        Assert.False(s.Connected);
    }
}
