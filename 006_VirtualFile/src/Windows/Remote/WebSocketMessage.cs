/*
 * Carries one WebSocket event: its type, an item path and a target path.
 */
using Newtonsoft.Json;

namespace VirtualFile.Windows.Remote {
    internal class WebSocketMessage {
        public string EventType { get; set; }
        public string ItemPath { get; set; }
        public string TargetPath { get; set; }
    }
}
