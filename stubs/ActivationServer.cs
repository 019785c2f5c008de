// Stand-in for the activation (licence) server, which cannot be had here: it listens on loopback, keeps the last
// form posted to it, and refuses every request. It never answers "Device Active".
using System.Net;
using System.Net.Sockets;
using System.Text;

public static class ActivationServer
{
    public static string url, lastForm;

    public static void Start()
    {
        if (url != null) return;
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var context = listener.GetContext();
                lastForm = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("Activation refused"));
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }
}
