// Stands in for the spreadsheet service (the values call of a sheets API, v4): answers
// GET /v4/spreadsheets/{id}/values/{sheet} with the cells of sheets/<sheet>.tsv, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class SheetsServer
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5055;
        Start(port);
        Console.WriteLine("Sheets stand-in listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                Answer(context);
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context)
    {
        string[] parts = context.Request.Url.AbsolutePath.Split('/');
        // The spreadsheet id in the path is never read, so any id serves the same sheets folder,
        // unlike the real service, which answers from the spreadsheet that the id names.
        string file = parts.Length == 6 && parts[1] == "v4" && parts[2] == "spreadsheets" && parts[4] == "values"
            ? Path.Combine(AppContext.BaseDirectory, "sheets", Uri.UnescapeDataString(parts[5]) + ".tsv") : null;
        HttpListenerResponse response = context.Response;
        if (file == null || !File.Exists(file))
        {
            response.StatusCode = 404;
            response.Close();
            return;
        }
        string sheet = Path.GetFileNameWithoutExtension(file);
        List<string[]> rows = File.ReadAllLines(file).Where(l => l.Length > 0)
            .Select(l => l.Split('\t').Reverse().SkipWhile(c => c.Length == 0).Reverse().ToArray()).ToList();
        int columns = rows.Max(r => r.Length);
        string json = JsonSerializer.Serialize(new
        {
            range = "'" + sheet + "'!A1:" + (char)('A' + columns - 1) + rows.Count,
            majorDimension = "ROWS",
            values = rows
        }, options);
        byte[] body = Encoding.UTF8.GetBytes(json);
        response.ContentType = "application/json; charset=UTF-8";
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
}
