// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Apis.Sheets.v4
{
    /// <summary>A request to the Sheets service; it does its work when executed, not when built.</summary>
    public abstract class SheetsRequest<TResponse>
    {
        protected SheetsRequest(SheetsService service)
        {
            Service = service;
        }

        public SheetsService Service { get; }

        public TResponse Execute() => Run();

        public Task<TResponse> ExecuteAsync() => ExecuteAsync(CancellationToken.None);

        public Task<TResponse> ExecuteAsync(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<TResponse>(cancellationToken);
            try
            {
                return Task.FromResult(Run());
            }
            catch (Exception e)
            {
                return Task.FromException<TResponse>(e);
            }
        }

        protected abstract TResponse Run();
    }
}
