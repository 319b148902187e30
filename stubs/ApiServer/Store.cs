// Stand-in for the app's web API: its users, tokens, question banks and messages, kept in memory;
// the accounts and tokens also in a file when one is given.
using System.Security.Cryptography;
using System.Text.Json;

namespace SOLNONEX.Firearm.ApiServer
{
    public class Store
    {
        public const int TokenSeconds = 86400;

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<QuestionModel>> _banks;
        private readonly Dictionary<(int, int), string> _devices = new Dictionary<(int, int), string>();
        private readonly List<Message> _messages = new List<Message>();
        private readonly string _file;

        /// <summary>The accounts and tokens that a store file holds.</summary>
        private class Saved
        {
            public Dictionary<string, string> Passwords { get; set; }
            public Dictionary<string, DateTime> Tokens { get; set; }
        }

        /// <summary>A store with the given banks; with a file, its accounts and tokens are loaded from it and saved to it.</summary>
        public Store(Dictionary<string, List<QuestionModel>> banks, string file = null)
        {
            _banks = banks;
            _file = file;
            if (file == null || !File.Exists(file))
                return;
            var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file));
            foreach (var account in saved.Passwords)
                _passwords[account.Key] = account.Value;
            foreach (var token in saved.Tokens)
                _tokens[token.Key] = token.Value;
        }

        /// <summary>Writes the accounts and tokens to the store file, if there is one; called under the lock.</summary>
        private void Save()
        {
            if (_file != null)
                File.WriteAllText(_file, JsonSerializer.Serialize(new Saved { Passwords = _passwords, Tokens = _tokens }));
        }

        private static string NewSecret(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        public RegistrationResult Register(string login, string password)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(login))
                    return Fail("Podaj adres email.");
                if (_passwords.ContainsKey(login))
                    return Fail("Konto o podanym adresie email już istnieje.");
                _passwords[login] = password;
                Save();
                return Ok("Konto zostało utworzone.");
            }
        }

        /// <summary>A new token for a user whose password matches, else null.</summary>
        public string Login(string login, string password, out DateTime expires)
        {
            expires = DateTime.Now.AddSeconds(TokenSeconds);
            lock (_lock)
            {
                if (login == null || !_passwords.TryGetValue(login, out var known) || known != password)
                    return null;
                var token = NewSecret(24);
                _tokens[token] = expires;
                Save();
                return token;
            }
        }

        public bool IsValidToken(string token)
        {
            lock (_lock)
                return token != null && _tokens.TryGetValue(token, out var expires) && expires > DateTime.Now;
        }

        /// <summary>A new code for a known login, else null; it replaces the one sent before.</summary>
        public string NewCode(string login)
        {
            lock (_lock)
            {
                if (login == null || !_passwords.ContainsKey(login))
                    return null;
                var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                _codes[login] = code;
                return code;
            }
        }

        public RegistrationResult ChangePassword(string login, string code, string password)
        {
            lock (_lock)
            {
                if (login == null || code == null || !_codes.TryGetValue(login, out var sent) || sent != code)
                    return Fail("Nieprawidłowy kod zmiany hasła.");
                if (string.IsNullOrEmpty(password))
                    return Fail("Podaj nowe hasło.");
                _codes.Remove(login);
                _passwords[login] = password;
                Save();
                return Ok("Hasło zostało zmienione.");
            }
        }

        public RegistrationResult SetPassword(string login, string password)
        {
            lock (_lock)
            {
                if (login == null || !_passwords.ContainsKey(login))
                    return Fail("Nie znaleziono użytkownika.");
                _passwords[login] = password;
                Save();
                return Ok("Dane użytkownika zostały zapisane.");
            }
        }

        public RegistrationResult Delete(string login)
        {
            lock (_lock)
            {
                if (login == null || !_passwords.Remove(login))
                    return Fail("Nie znaleziono użytkownika.");
                _codes.Remove(login);
                Save();
                return Ok("Użytkownik został usunięty.");
            }
        }

        public List<Registration> Users()
        {
            lock (_lock)
                return _passwords.Keys.Select(login => new Registration { Login = login }).ToList();
        }

        public List<QuestionModel> Bank(string bank)
        {
            lock (_lock)
                return _banks[bank].ToList();
        }

        /// <summary>Each distinct MasterCategory in order of first appearance, numbered from 1.</summary>
        public List<KeyValuePair<string, int>> Categories(string bank)
        {
            lock (_lock)
                return _banks[bank].Select(q => q.MasterCategory).Where(c => c != null).Distinct()
                    .Select((c, i) => new KeyValuePair<string, int>(c, i + 1)).ToList();
        }

        /// <summary>Replaces the question with its Id, or adds it under the next Id when Id is 0.</summary>
        public bool SaveQuestion(string bank, QuestionModel question)
        {
            lock (_lock)
            {
                var list = _banks[bank];
                if (question.Id == 0)
                    question.Id = list.Count == 0 ? 1 : list.Max(q => q.Id) + 1;
                var index = list.FindIndex(q => q.Id == question.Id);
                if (index >= 0)
                    list[index] = question;
                else
                    list.Add(question);
                return true;
            }
        }

        public bool DeleteQuestion(string bank, int id)
        {
            lock (_lock)
                return _banks[bank].RemoveAll(q => q.Id == id) > 0;
        }

        public void RegisterDevice(Device device)
        {
            lock (_lock)
                _devices[(device.PlatformId, device.MobileAppId)] = device.DeviceId;
        }

        public void AddMessage(Message message)
        {
            lock (_lock)
            {
                message.Id = _messages.Count + 1;
                message.InsertDT = DateTime.Now;
                _messages.Add(message);
            }
        }

        public List<Message> Messages(int platformId, int mobileAppId)
        {
            lock (_lock)
                return _messages.Where(m => m.PlatformId == platformId && m.MobileAppId == mobileAppId).ToList();
        }

        private static RegistrationResult Ok(string message)
        {
            return new RegistrationResult { Status = true, Message = message };
        }

        private static RegistrationResult Fail(string message)
        {
            return new RegistrationResult { Status = false, Message = message };
        }
    }
}
