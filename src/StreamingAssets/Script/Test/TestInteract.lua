-- Script the Test component talks to: a global function and a table with properties and functions.
function GlobalFun(...)
    print("GlobalFun", ...)
end

TestInteract = {
    Property1 = 1024,
    Property2 = "Hello",
    Property3 = true,
}

function TestInteract.Function1(who)
    print("TestInteract.Function1 called by " .. tostring(who))
end

function TestInteract.PrintProperty(name)
    print("TestInteract." .. tostring(name) .. " = " .. tostring(TestInteract[name]))
end
