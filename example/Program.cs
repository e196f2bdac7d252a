using UnityEngine;

/// <summary>
/// The start: plays the host's part. It registers each scene's builder with the engine stand-in,
/// loads "Login" and runs the console (look, click, type, key, quit).
/// </summary>
public static class Program {
    public static void Main() {
        Scenes.RegisterAll();
        EngineHost.RunConsole("Login");
    }
}
