// Stand-in for Easy Save 2: ES2Settings.
// This is a stand-in written for the plain .NET build. The game only makes the default
// settings and hands them on, so nothing is held here.
public class ES2Settings
{
}
