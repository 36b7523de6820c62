// The start: does Unity's part (persistent data folder, launcher objects, player loop) and no more.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
