/// <summary>
/// Fixture program: the fixture tests check Add, and Main prints Add(1, 2).
/// </summary>
public static class Program
{
    public static int Add(int a, int b) { return a + b; }

    public static void Main() { System.Console.WriteLine(Add(1, 2)); }
}
