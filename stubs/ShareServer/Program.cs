// Stand-in for the sharing server that Beams' Request talks to (http://<host>:8079/Share): GET answers the world last
// sent to it, at first the file named on the command line (none: an empty answer); PUT keeps the body; POST keeps the
// value of the form's first field (url-encoded); anything else is 404. It prints one line once it listens.
using System;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
    public static void Main(string[] args)
    {
        string world = args.Length > 0 ? File.ReadAllText(args[0]) : "";
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:8079/");
        listener.Start();
        Console.WriteLine("ShareServer listening on http://127.0.0.1:8079/Share");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string answer = "";
            context.Response.StatusCode = 200;
            if (request.Url.AbsolutePath != "/Share")
            {
                context.Response.StatusCode = 404;
            }
            else if (request.HttpMethod == "GET")
            {
                answer = world;
            }
            else if (request.HttpMethod == "PUT")
            {
                world = body;
            }
            else if (request.HttpMethod == "POST")
            {
                string[] field = body.Split('&')[0].Split('=', 2);
                world = field.Length > 1 ? WebUtility.UrlDecode(field[1]) : "";
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
