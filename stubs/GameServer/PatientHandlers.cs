// Stand-in for the game's server: patients. The patients a player has on the map are kept by id with
// their config id (player.data["patients"]) from their creation until their cure ends; a cure's end is
// answered with what it brings beside the coins the client pays itself (no dropped goods here).
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class PatientHandlers
    {
        public static void Register(Server server)
        {
            // 22300 a patient arrives (22306 an emergency patient).
            server.handlers[22300] = (player, request) => Arrive(player, request);
            server.handlers[22306] = (player, request) => Arrive(player, request);

            // 22320 a cure ends: status 3 cured, 1 left, 4 kicked out; the patient is gone from the map.
            server.handlers[22320] = (player, request) =>
            {
                JObject patients = Patients(player);
                string id = (string)request["patientId"];
                if (patients != null && id != null) patients.Remove(id);
                return new JObject { ["rewardInfo"] = new JArray(), ["costInfo"] = new JArray() };
            };
        }

        private static JObject Arrive(Player player, JObject request)
        {
            JObject patients = Patients(player);
            string id = (string)request["patientId"];
            if (patients != null && id != null) patients[id] = (int?)request["configId"] ?? 0;
            return new JObject();
        }

        private static JObject Patients(Player player)
        {
            if (player == null) return null;
            if (player.data["patients"] == null) player.data["patients"] = new JObject();
            return (JObject)player.data["patients"];
        }
    }
}
