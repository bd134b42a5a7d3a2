// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
namespace OpenQuant.API.Plugins
{
    /// <summary>
    /// The broker connection orders go through. The host's simulated broker derives from it and
    /// answers each order with execution reports (Order.OnExecutionReport).
    /// </summary>
    public abstract class ExecutionProvider
    {
        public string Name { get; set; }

        public bool IsConnected { get; set; }

        public abstract void Send(Order order);

        public abstract void Cancel(Order order);
    }
}
