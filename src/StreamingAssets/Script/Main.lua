-- Entry of the Lua path: adds the Main component to the Startup object, as the C# path does.
function Main()
    CS.UnityEngine.GameObject.Find("Startup"):AddComponent(typeof(CS.Main))
end
