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
        if (!listening)
            listener.Stop();
        Program.Run(myTCP.ConnectCB, cb => s.BeginConnect(IPAddress.Loopback, port, cb, s));
    }

    [Fact]
    public void ConnectSendAndReceive()
    {
        Connect(true);
        Socket peer = listener.AcceptSocket();
        byte[] got = new byte[9];
        Program.Run(myTCP.SendCB, cb => s.BeginSend(new byte[] { 7 }, 0, 1, SocketFlags.None, cb, s));
        Assert.Equal(1, peer.Receive(got));
        Assert.Equal(7, got[0]);
        peer.Send(new byte[] { 9 });
        StateObject state = new StateObject(s, 16);
        Assert.Equal(1, state.workSocket.Receive(state.message, 0, state.bufSize, SocketFlags.None));
        Assert.Equal(9, state.message[0]);
    }

    [Fact]
    public void DisconnectClosesSocket()
    {
        Connect(true);
        Socket peer = listener.AcceptSocket();
        Program.Run(myTCP.DisconnectCB, cb => s.BeginDisconnect(false, cb, s));
        Assert.Throws<ObjectDisposedException>(() => s.Available);
        Assert.Equal(0, peer.Receive(new byte[1]));
    }

    [Fact]
    public void RefusedConnectShowsBox()
    {
        Thread connect = new Thread(() => Connect(false)) { IsBackground = true };
        connect.Start();
        Form box = null;
        for (int i = 0; i < 100 && box == null; i++, Thread.Sleep(100))
            box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Text == "ConnectCB");
        Assert.NotNull(box);
        box.Invoke(new Action(box.Close));
        Assert.True(connect.Join(10000));
        Assert.False(s.Connected);
    }
}
