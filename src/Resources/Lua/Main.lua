-- Main: runs once when the Lua machine starts, after the preload code has set API.
print("Lua machine ready")
