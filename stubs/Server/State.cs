// Stand-in for the game's server, written from the client's code: when StateFile is set, the
// players, sessions and transfer codes are kept in that file, so that a person's next start of the
// game logs the same player in (the tests leave it unset and keep all in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

public partial class GameServer
{
	public string StateFile { get; set; }

	sealed class State
	{
		public Dictionary<string, Player> Players;
		public Dictionary<string, string> Sessions, RestoreCodes;
	}

	static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new ValueConverter() } };

	void loadState()
	{
		if (StateFile == null || !File.Exists(StateFile)) return;
		var state = JsonSerializer.Deserialize<State>(File.ReadAllText(StateFile), StateOptions);
		foreach (var pair in state.Players) players[pair.Key] = pair.Value;
		foreach (var pair in state.Sessions) sessions[pair.Key] = pair.Value;
		foreach (var pair in state.RestoreCodes) restoreCodes[pair.Key] = pair.Value;
	}

	void saveState()
	{
		if (StateFile == null) return;
		var state = new State { Players = players, Sessions = sessions, RestoreCodes = restoreCodes };
		File.WriteAllText(StateFile, JsonSerializer.Serialize(state, StateOptions));
	}

	// Record values as the handlers read them: whole numbers as long, objects as Rec, arrays as lists.
	sealed class ValueConverter : JsonConverter<object>
	{
		public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			switch (reader.TokenType) {
			case JsonTokenType.Number: return reader.TryGetInt64(out long l) ? l : (object)reader.GetDouble();
			case JsonTokenType.String: return reader.GetString();
			case JsonTokenType.True: return true;
			case JsonTokenType.False: return false;
			case JsonTokenType.StartObject: return JsonSerializer.Deserialize<Rec>(ref reader, options);
			case JsonTokenType.StartArray: return JsonSerializer.Deserialize<List<object>>(ref reader, options);
			default: return null;
			}
		}
		public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
		{
			if (value.GetType() == typeof(object)) { writer.WriteStartObject(); writer.WriteEndObject(); }
			else JsonSerializer.Serialize(writer, value, value.GetType(), options);
		}
	}
}
