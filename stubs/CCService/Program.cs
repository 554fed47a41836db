// Stand-in for the device's Fn-key service (a device: not rebuilt). A gRPC server on
// 127.0.0.1:55168 (plain HTTP/2) built on the project's own Ccgrpc.CCGrpc.CCGrpcBase: it returns a
// feature list, keeps the key list it is sent, goes back to a default list on reset, and on
// NotifyEvent(1048320) flips the Fn-lock value (FnSwitch) in the registry, which off Windows is the
// registry stand-in's file (EXPERTWIDGET_REGISTRY_FILE).
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Ccgrpc;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(options =>
    options.Listen(IPAddress.Loopback, 55168, listen => listen.Protocols = HttpProtocols.Http2));
builder.Services.AddGrpc();
builder.Services.AddSingleton<DeviceState>();
var app = builder.Build();
app.MapGrpcService<CCServiceStandIn>();
app.Run();

/// <summary>The device's key list, kept for the life of the process.</summary>
public class DeviceState
{
    public static readonly string[] Features =
    {
        "WIFIController", "BTController", "PowerScheme", "PrivacyPanel", "ConfLedService", "MobileController", "FnKeySwitch"
    };

    public List<FunctionCommand> Keys { get; set; } = Default();

    public static List<FunctionCommand> Default() => Features.Take(6)
        .Select((name, i) => new FunctionCommand { Key = $"fnF{i + 1}", Type = "default", Name = name })
        .ToList();
}

public class CCServiceStandIn : CCGrpc.CCGrpcBase
{
    private const int FnLockEvent = 1048320;
    private const string HotkeysKey = @"SOFTWARE\BRIVERIA\BRIVERIA System Control Interface\BriveriaOptimization\BRIVERIA Keyboard Hotkeys";
    private readonly DeviceState _state;

    public CCServiceStandIn(DeviceState state)
    {
        _state = state;
    }

    public override Task<Result> NotifyEvent(Event request, ServerCallContext context)
    {
        if (request.Id != FnLockEvent)
        {
            return Task.FromResult(new Result { Ret = -1 });
        }

        using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(HotkeysKey);
        var locked = key.GetValue("FnSwitch")?.ToString() == "0";
        key.SetValue("FnSwitch", locked ? 1 : 0);
        return Task.FromResult(new Result { Ret = 0 });
    }

    public override Task<FeatureList> GetFeatureList(Empty request, ServerCallContext context)
    {
        var list = new FeatureList();
        list.Feature.Add(DeviceState.Features);
        return Task.FromResult(list);
    }

    public override Task<FunctionCommandList> GetFunctionCommandList(Empty request, ServerCallContext context)
    {
        var list = new FunctionCommandList();
        lock (_state)
        {
            list.Functioncommand.Add(_state.Keys.Select(k => k.Clone()));
        }
        return Task.FromResult(list);
    }

    public override Task<Result> SetFunctionCommandList(FunctionCommandList request, ServerCallContext context)
    {
        lock (_state)
        {
            _state.Keys = request.Functioncommand.Select(k => k.Clone()).ToList();
        }
        return Task.FromResult(new Result { Ret = 0 });
    }

    public override Task<Result> ResetFunctionCommandList(Empty request, ServerCallContext context)
    {
        lock (_state)
        {
            _state.Keys = DeviceState.Default();
        }
        return Task.FromResult(new Result { Ret = 0 });
    }
}
