/* Stand-in for the cursor-clip calls of Windows' user32.dll, which these machines lack. There is
   no clip to set or read: both calls succeed and change nothing. Built by Stubs.csproj as
   user32.dll.so, a name .NET tries for DllImport("user32.dll") on Linux. */

int ClipCursor(const void *rect)
{
	return 1;
}

int GetClipCursor(void *rect)
{
	return 1;
}
