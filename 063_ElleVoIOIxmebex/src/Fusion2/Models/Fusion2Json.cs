/*
 * Serializes outgoing requests to JSON, sends them through the injected client and dispatches
 * incoming JSON messages. The async methods wrap each request in an unstarted task and queue it. A
 * single background loop started by Init runs the queued tasks one at a time. Each task sends its
 * request and blocks on the wait handle until ProcessMessage, called with incoming text, sees a
 * RESPONSE with the same URI, stores it and signals. Other RESPONSE messages, including replies to
 * the fire-and-forget Get/Update methods, and all PUBLISH messages are routed by URI segments to
 * FusionSystem update methods. Init must run before any async call, and Cleanup stops the loop.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    // Ixmebex Fusion2 message json serializer, deserializer, and message processor
    internal class Fusion2Json : IFusion2ProtocolImpl
    {
        /// <summary>
        /// Created in Init, so the async request methods need Init to have run first.
        /// </summary>
        BlockingCollection<Task> taskQueue;
        /// <summary>
        /// Starts unsignalled; ProcessMessage sets it when the reply to currentRequest arrives.
        /// </summary>
        private readonly AutoResetEvent waitHandle;
        /// <summary>
        /// Non-null only while a queued request waits for its reply. The worker thread and the
        /// thread calling ProcessMessage both read it.
        /// </summary>
        IxmebexMessage currentRequest;
        /// <summary>
        /// Written by ProcessMessage just before it signals waitHandle, and read by the worker
        /// after WaitOne returns.
        /// </summary>
        IxmebexMessage currentResponse;

        public Fusion2Json(IFusion2Client fusion2Client)
        {
            Fusion2Client = fusion2Client;
            waitHandle = new AutoResetEvent(false);
        }

        private IFusion2Client Fusion2Client { get; }

        public IFusionSystem FusionSystem { get; set; }

        public void Init()
        {
            taskQueue = new BlockingCollection<Task>();
            // A single consumer means queued requests run strictly in the order they were added,
            // never two at once.
            Task.Run(() => ProcessTaskQueue());
        }

        public void Cleanup()
        {
            // GetConsumingEnumerable ends once the already queued tasks have run, and any later
            // Add throws.
            taskQueue.CompleteAdding();
        }

        void ProcessTaskQueue()
        {
            foreach (var task in taskQueue.GetConsumingEnumerable())
            {
                // Runs the task on this worker thread. An exception thrown inside faults that task
                // and reaches its awaiter, so the loop keeps going.
                task.RunSynchronously();
            }
        }

        public Task<IxmebexMessage> SendMessageAndGetReplyAsync(IxmebexMessage message, TimeSpan timeout)
        {
            // The task is created unstarted because only the worker may start it. The caller
            // awaits the returned task.
            Task<IxmebexMessage> result = new Task<IxmebexMessage>(() => SendMessageAndGetReply(message, timeout));
            taskQueue.Add(result);
            return result;
        }

        private IxmebexMessage SendMessageAndGetReply(IxmebexMessage message, TimeSpan timeout)
        {
            if (Fusion2Client == null)
                throw new System.IO.IOException("IO channel is invalid.");

            // Only one request may be outstanding, because replies are matched through this single
            // field.
            if (currentRequest != null)
                throw new InvalidOperationException("Waiting for previous request.");

            try
            {
                // Clears any leftover signal so that WaitOne waits for this request's reply only.
                waitHandle.Reset();

                // Set before sending so that a reply arriving immediately still finds a matching
                // request.
                currentRequest = message;

                SendMessage(message);

                // On timeout the TimeoutException faults the caller's task, and the finally block
                // still clears state.
                if (!waitHandle.WaitOne(timeout))
                    throw new TimeoutException();

                return currentResponse;
            }
            finally
            {
                // Clearing both lets the next request pass the guard. A reply that arrives late
                // for this URI is then routed as unsolicited.
                currentRequest = null;
                currentResponse = null;
            }
        }

        private void SendMessage(IxmebexMessage message)
        {
            var jsonString = IxmebexSerializer.JsonSerialize(message);
            Fusion2Client.SendMessage(jsonString);
        }

        public void ProcessMessage(string jsonString)
        {
            // Expects Method, URI and Data properties; the ToString calls below throw if Method or
            // URI is absent.
            JObject jsonObj = JObject.Parse(jsonString);
            var method = jsonObj["Method"];
            var uri = jsonObj["URI"];
            var data = jsonObj["Data"];
            // For example, "/positions/v1/s2" gives ["positions","v1","s2"]. RemoveEmptyEntries
            // drops the empty piece before the leading slash.
            string[] tokens = uri.ToString().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            switch (method.ToString())
            {
                case "RESPONSE":
                    if (tokens.Length > 0)
                    {
                        // Matching is by URI text only, so any response to the pending URI
                        // completes the request instead of updating FusionSystem.
                        if (currentRequest != null
                            && currentRequest.URI == uri.ToString())
                        {
                            currentResponse = new IxmebexMessage(method.ToString(), uri.ToString(), data);
                            waitHandle.Set();
                        }
                        else
                        {
                            // Routed by the first path segment; unknown segments are ignored.
                            switch (tokens[0])
                            {
                                case "system":
                                    ProcessSystemResponse(data);
                                    break;
                                case "vehicles":
                                    // "/vehicles" carries a list and "/vehicles/{id}" a single
                                    // vehicle; deeper paths are ignored.
                                    switch (tokens.Length)
                                    {
                                        case 1:
                                            ProcessVehiclesResponse(data);
                                            break;
                                        case 2:
                                            ProcessVehicleResponse(data, IxmebexSerializer.UrlDecode(tokens[1]));
                                            break;
                                    }
                                    break;
                                case "solutions":
                                    // Only "/solutions/{id}" is handled; other lengths are
                                    // dropped.
                                    switch (tokens.Length)
                                    {
                                        case 2:
                                            ProcessSolutionResponse(data, IxmebexSerializer.UrlDecode(tokens[1]));
                                            break;
                                    }
                                    break;
                            }
                        }
                    }
                    break;

                case "PUBLISH":
                    switch (tokens.Length)
                    {
                        // Only three-segment topics are handled: kind, then the decoded vehicle
                        // id, then the decoded solution id.
                        case 3:
                            switch (tokens[0])
                            {
                                case "positions":
                                    UpdatePosition(data, IxmebexSerializer.UrlDecode(tokens[1]), IxmebexSerializer.UrlDecode(tokens[2]));
                                    break;
                                case "orientations":
                                    UpdateOrientation(data, IxmebexSerializer.UrlDecode(tokens[1]), IxmebexSerializer.UrlDecode(tokens[2]));
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }

        public async Task<SystemResponse> GetSystemAsync(TimeSpan? timeout = null)
        {
            var request = new IxmebexMessage("GET", "/system");
            // The default wait is five seconds. An exception from the queued task is rethrown
            // here.
            var response = await SendMessageAndGetReplyAsync(request, timeout ?? TimeSpan.FromSeconds(5));
            // Returns null if Data is not a JSON object.
            var systemResponse = (response.Data as JObject)?.ToObject<SystemResponse>();
            return systemResponse;
        }

        /// <summary>
        /// Bypasses the queue and the wait handle; the reply comes back through ProcessMessage to
        /// ProcessSystemResponse, unless it matches a pending request's URI.
        /// </summary>
        public void GetSystem()
        {
            var request = new IxmebexMessage("GET", "/system");
            var json = IxmebexSerializer.JsonSerialize(request);
            Fusion2Client.SendMessage(json);
        }

        private void ProcessSystemResponse(JToken data)
        {
            var systemResponse = data.ToObject<SystemResponse>();
            // FusionSystem may be unset; the update is then skipped after deserializing.
            FusionSystem?.UpdateSystem(systemResponse);
        }

        public void GetVehicles()
        {
            var request = new IxmebexMessage("GET", "/vehicles");
            var json = IxmebexSerializer.JsonSerialize(request);
            Fusion2Client.SendMessage(json);
        }

        public async Task<List<Vehicle>> GetVehiclesAsync(TimeSpan? timeout = null)
        {
            var request = new IxmebexMessage("GET", "/vehicles");
            var response = await SendMessageAndGetReplyAsync(request, timeout ?? TimeSpan.FromSeconds(5));
            // Returns null if Data is null, otherwise converts it to a vehicle list.
            var vehicles = (response.Data as JToken)?.ToObject<List<Vehicle>>();
            return vehicles;
        }

        private void ProcessVehiclesResponse(JToken data)
        {
            var vehicles = data.ToObject<List<Vehicle>>();
            FusionSystem?.UpdateVehicles(vehicles);
        }

        public void GetVehicle(string vehicleId)
        {
            // The id is URL-encoded so that it stays one path segment; ProcessMessage decodes it
            // on the way back.
            var request = new IxmebexMessage("GET", "/vehicles/" + IxmebexSerializer.UrlEncode(vehicleId));
            var json = IxmebexSerializer.JsonSerialize(request);
            Fusion2Client.SendMessage(json);
        }

        public async Task<Vehicle> GetVehicleAsync(string vehicleId, TimeSpan? timeout = null)
        {
            var request = new IxmebexMessage("GET", "/vehicles/" + IxmebexSerializer.UrlEncode(vehicleId));
            var response = await SendMessageAndGetReplyAsync(request, timeout ?? TimeSpan.FromSeconds(5));
            var vehicle = (response.Data as JToken)?.ToObject<Vehicle>();
            return vehicle;
        }

        private void ProcessVehicleResponse(JToken data, string id)
        {
            var vehicle = data.ToObject<Vehicle>();
            FusionSystem?.UpdateVehicle(vehicle);
        }

        public void GetSolution(string solutionId)
        {
            var request = new IxmebexMessage("GET", "/solutions/" + IxmebexSerializer.UrlEncode(solutionId));
            var json = IxmebexSerializer.JsonSerialize(request);
            Fusion2Client.SendMessage(json);
        }

        public async Task<Solution> GetSolutionAsync(string solutionId, TimeSpan? timeout = null)
        {
            var request = new IxmebexMessage("GET", "/solutions/" + IxmebexSerializer.UrlEncode(solutionId));
            var response = await SendMessageAndGetReplyAsync(request, timeout ?? TimeSpan.FromSeconds(5));
            var solution = (response.Data as JToken)?.ToObject<Solution>();
            return solution;
        }

        /// <summary>
        /// Receives the decoded second segment of "/solutions/{id}" and passes it to
        /// UpdateSolution.
        /// </summary>
        private void ProcessSolutionResponse(JToken data, string vehicleId)
        {
            var solution = data.ToObject<Solution>();
            FusionSystem?.UpdateSolution(vehicleId, solution);
        }

        public void UpdateVehicleAcoustics(string vehicleId, bool isEnabled)
        {
            // Only the third constructor argument is set; the first two are null.
            var vehicle = new Vehicle(null, null, isEnabled);
            var request = new IxmebexMessage("PUT", "/vehicles/" + IxmebexSerializer.UrlEncode(vehicleId), vehicle);
            var json = IxmebexSerializer.JsonSerialize(request);
            Fusion2Client.SendMessage(json);
        }

        /// <summary>
        /// The reply to this PUT is matched by URI, so a pending GET on the same vehicle URI would
        /// be confused with it; the queue prevents that overlap.
        /// </summary>
        public async Task<Vehicle> UpdateVehicleAcousticsAsync(string vehicleId, bool isEnabled, TimeSpan? timeout = null)
        {
            var vehicle = new Vehicle(null, null, isEnabled);
            var request = new IxmebexMessage("PUT", "/vehicles/" + IxmebexSerializer.UrlEncode(vehicleId), vehicle);
            var response = await SendMessageAndGetReplyAsync(request, timeout ?? TimeSpan.FromSeconds(5));
            return (response.Data as JToken)?.ToObject<Vehicle>();
        }

        public void UpdateSolution(string solutionId, TimeSpan? positionPeriod, TimeSpan? orientationPeriod)
        {
            // Each period is converted with ToPeriodToString; the first three arguments are null.
            var solution = new Solution(null, null, null
                , positionPeriod.ToPeriodToString()
                , orientationPeriod.ToPeriodToString());

            var request = new IxmebexMessage("PUT", "/solutions/" + IxmebexSerializer.UrlEncode(solutionId), solution);
            var json = IxmebexSerializer.JsonSerialize(request);
            Fusion2Client.SendMessage(json);
        }

        /// <summary>
        /// Same body as UpdateSolution, but sent through the queue and awaiting the echoed
        /// solution.
        /// </summary>
        public async Task<Solution> UpdateSolutionAsync(string solutionId, TimeSpan? positionPeriod, TimeSpan? orientationPeriod, TimeSpan? timeout = null)
        {
            var solution = new Solution(null, null, null
                , positionPeriod.ToPeriodToString()
                , orientationPeriod.ToPeriodToString());

            var request = new IxmebexMessage("PUT", "/solutions/" + IxmebexSerializer.UrlEncode(solutionId), solution);
            var response = await SendMessageAndGetReplyAsync(request, timeout ?? TimeSpan.FromSeconds(5));
            return (response.Data as JToken)?.ToObject<Solution>();
        }

        void UpdateOrientation(JToken data, string vehicleId, string solutionId)
        {
            var orientation = data.ToObject<Orientation>();
            // Unlike the response handlers, there is no null check here, so FusionSystem must be
            // set before PUBLISH messages arrive.
            FusionSystem.UpdateOrientation(vehicleId, solutionId, orientation);
        }

        void UpdatePosition(JToken data, string vehicleId, string solutionId)
        {
            // Deserializes Data as a Position and passes it, with both decoded topic ids, to
            // FusionSystem.
            var position = data.ToObject<Position>();
            FusionSystem.UpdatePosition(vehicleId, solutionId, position);
        }
    }
}
