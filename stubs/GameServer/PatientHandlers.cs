// Stand-in for the game's server: patients. The patients a player has on the map are kept by id with
// their config id (player.data["patients"]) from their creation until their cure ends; a cure's end is
// answered with what it brings beside the coins the client pays itself (no dropped goods here).
// Special patient offers are kept by notice id (player.data["specialPatients"]) until the patient
// is taken in (its arrival names the notice) or refused; replies carry the count still offered.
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

            // 22316 a special patient is offered: stored and echoed back as the notice.
            server.handlers[22316] = (player, request) =>
            {
                JToken buffs = request["buffInfo"];
                if (buffs != null && buffs.Type == JTokenType.String) buffs = JToken.Parse((string)buffs);
                var notice = new JObject { ["noticeId"] = request["noticeId"], ["patientId"] = request["patientId"], ["buffInfo"] = buffs ?? new JArray() };
                JObject offers = Offers(player);
                if (offers != null) offers[(string)notice["noticeId"]] = notice;
                return new JObject { ["specialPatientCount"] = offers == null ? 1 : offers.Count, ["addNotice"] = notice };
            };
            // 22317 a special patient is refused.
            server.handlers[22317] = (player, request) =>
            {
                JObject offers = Offers(player);
                if (offers != null) offers.Remove((string)request["noticeId"] ?? "");
                return new JObject { ["specialPatientCount"] = offers == null ? 0 : offers.Count };
            };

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
            JObject offers = Offers(player);
            if (offers != null && request["noticeId"] != null) offers.Remove((string)request["noticeId"]);
            return new JObject();
        }

        private static JObject Offers(Player player)
        {
            if (player == null) return null;
            if (player.data["specialPatients"] == null) player.data["specialPatients"] = new JObject();
            return (JObject)player.data["specialPatients"];
        }

        private static JObject Patients(Player player)
        {
            if (player == null) return null;
            if (player.data["patients"] == null) player.data["patients"] = new JObject();
            return (JObject)player.data["patients"];
        }
    }
}
