namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandHandlers
{
    public interface ISuperSocketCommandHandler
    {
        string Name { get; }

        void Execute(string json);
    }
}
