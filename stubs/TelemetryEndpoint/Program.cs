// Stand-in for the connectivity test pages and the telemetry ingestion service that
// ExpertWidget.DataUploader reaches (EXPERTWIDGET_UPLOADER_HOST points it here). GET answers 200,
// except for .json files: the online expiry config is not served. POST takes the telemetry SDK's
// batches (gzip, one JSON item a line) and prints each metric: name, namespace, sum, operation id.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;

// Serves one request at a time, on the prefix in the first argument or the loopback default, for
// as long as the process runs. A POST's lines are parsed as they are read, so a line that is not
// JSON, or that lacks the fields printed for it, answers the whole batch with 400 after the
// earlier lines were already printed.
var prefix = (args.Length > 0 ? args[0] : "http://127.0.0.1:5080").TrimEnd('/') + "/";
var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Telemetry endpoint stand-in listening on {prefix}");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var response = context.Response;
    try
    {
        if (request.HttpMethod == "POST")
        {
            Stream body = request.InputStream;
            if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
            {
                body = new GZipStream(body, CompressionMode.Decompress);
            }

            var received = 0;
            using (var reader = new StreamReader(body, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    received++;
                    PrintMetrics(line);
                }
            }

            Write(response, 200, $"{{\"itemsReceived\":{received},\"itemsAccepted\":{received},\"errors\":[]}}");
        }
        else if (request.Url.AbsolutePath.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
        {
            Write(response, 404, "not served");
        }
        else
        {
            Write(response, 200, "ok");
        }
    }
    catch (Exception e)
    {
        Console.WriteLine($"Bad request: {e.Message}");
        Write(response, 400, "bad request");
    }
}

static void PrintMetrics(string item)
{
    using var document = JsonDocument.Parse(item);
    var root = document.RootElement;
    var operationId = root.TryGetProperty("tags", out var tags) && tags.TryGetProperty("ai.operation.id", out var id) ? id.GetString() : "";
    if (!root.TryGetProperty("data", out var data) || !data.TryGetProperty("baseData", out var baseData)
        || !baseData.TryGetProperty("metrics", out var metrics))
    {
        Console.WriteLine($"item: {root.GetProperty("name").GetString()}");
        return;
    }

    foreach (var metric in metrics.EnumerateArray())
    {
        var ns = metric.TryGetProperty("ns", out var n) ? n.GetString() : "";
        Console.WriteLine($"metric name={metric.GetProperty("name").GetString()} namespace={ns} sum={metric.GetProperty("value").GetDouble()} operationId={operationId}");
    }
}

static void Write(HttpListenerResponse response, int status, string text)
{
    var bytes = Encoding.UTF8.GetBytes(text);
    response.StatusCode = status;
    response.ContentType = "application/json";
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes, 0, bytes.Length);
    response.Close();
}
