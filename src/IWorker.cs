/*
 * Declares the contract a workflow worker exposes, along with the event signatures it raises. Each
 * event carries the ticket ID, the worker's type and the instruction in use. Start, finish, error,
 * cancel and status change each add their own detail: the worker itself, the result, an error text
 * with a fatal flag, or a message with a percentage.
 */
using System;
using System.Threading;

namespace DO.Workflows
{
    public delegate void WorkerStarted(Guid ticketID, IWorker workerReference, Type workerType, InstructionBase instructionBase);
    public delegate void WorkerFinished(Guid ticketID, Type workerType, InstructionBase instructionBase, ResultBase resultBase);
    public delegate void WorkerHasError(Guid ticketID, Type workerType, InstructionBase instructionBase, string error, bool isFatal);
    public delegate void WorkerCancelled(Guid ticketID, Type workerType, InstructionBase instructionBase);
    public delegate void WorkerStatusChanged(Guid ticketID, Type workerType, InstructionBase instructionBase, string workflowName, string componentName, string message, int percent);

    #region IWorker
    public interface IWorker
    {
        Thread WorkerThread { get; }
        InstructionBase Instruction { get; set; }
        ResultBase Output { get; }
        Type ComponentType { get; }
        Type InstructionType { get; }
        RunContext Context { get; set; }
        /// <summary>
        /// Takes the instruction as an XML string along with the workflow and component names. The
        /// overload below instead takes an instruction object and a RunContext.
        /// </summary>
        void SetInstruction(Guid ticketGuid,
            string instructionXml,
            string workflowName,
            string componentName
            );
        void SetInstruction(RunContext context,
            Guid ticketGuid, 
            InstructionBase request, 
            string workflowName, 
            string componentName
            );
        /// <summary>
        /// These give a synchronous and an asynchronous entry point plus cancellation. The Thread
        /// used is exposed through WorkerThread.
        /// </summary>
        void DoWork();
        void DoWorkAsync();
        void CancelWork();

        event WorkerStarted WorkerStartedEvent;
        event WorkerFinished WorkerFinishedEvent;
        event WorkerHasError WorkerErredEvent;
        event WorkerCancelled WorkerCancelledEvent;
        event WorkerStatusChanged WorkerStatusChangedEvent;
    }
    #endregion
}
