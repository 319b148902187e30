/*
 * Fetches and edits question data through a fresh token-bearing client per call, with no exception
 * handling. Category calls read key/value lists from per-set controllers. Full-data calls send Get
 * with a null action to the controller path and read QuestionsViewModel lists. Save and delete
 * calls post a typed model to api/Questions and read a boolean. Every method returns null when the
 * reply is null or empty, so for the bool? methods null is distinct from a server answer of false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Models.ViewModels;
using System.Threading.Tasks;

namespace SOLNONEX.Firearm.Services.Web
{
    public class QuestionsWebService
    {
        /// <summary>
        /// Each item is a KeyValuePair&lt;string, int?&gt;, which Newtonsoft.Json reads from
        /// objects with Key and Value fields, so a Value may be null. The GetPzssCategories action
        /// differs from the full-data call for this set, which uses the controller path alone.
        /// </summary>
        public async Task<List<KeyValuePair<string, int?>>> FindPzssquestionsCategories(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Pzssquestions", "GetPzssCategories", null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<KeyValuePair<string, int?>>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same pattern as the other category lookups; only the controller and action strings
        /// differ, so a renamed server route must be changed in both.
        /// </summary>
        public async Task<List<KeyValuePair<string, int?>>> FindCollectorsPermissionQuestionsCategories(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/CollectorsPermissionQuestions", "GetCollectorsPermissionQuestionsCategories", null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<KeyValuePair<string, int?>>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Reads categories from the Pzlquestions controller; an empty JSON array returns an empty
        /// list, not null.
        /// </summary>
        public async Task<List<KeyValuePair<string, int?>>> FindPZLQuestionsCategories(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Pzlquestions", "GetPzlCategories", null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<KeyValuePair<string, int?>>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same Get-and-parse path against Pppquestions and GetPppCategories.
        /// </summary>
        public async Task<List<KeyValuePair<string, int?>>> FindPppQuestionsCategories(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Pppquestions", "GetPppCategories", null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<KeyValuePair<string, int?>>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same path against Psquestions, even though PSQuestionsViewModel itself has no
        /// MasterCategory field.
        /// </summary>
        public async Task<List<KeyValuePair<string, int?>>> FindPsQuestionsCategories(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Psquestions", "GetPsCategories", null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<KeyValuePair<string, int?>>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Passing null as the action sends the Get to the controller path itself. The list is
        /// typed as the four-answer QuestionsViewModel rather than
        /// CollectorsPermissionQuestionsViewModel, so AnswerD stays null for any item whose reply
        /// lacks it.
        /// </summary>
        public async Task<List<QuestionsViewModel>> FindCollectorsPermissionQuestionsFullData(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/CollectorsPermissionQuestions", null, null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Reads the full PZSS question list as QuestionsViewModel; the three-answer
        /// PZSSQuestionsViewModel is used only for save and delete.
        /// </summary>
        public async Task<List<QuestionsViewModel>> FindPZSSQuestionsFullData(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Pzssquestions", null, null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert
                    .DeserializeObject<List<QuestionsViewModel>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Reads the PS set as QuestionsViewModel, so Reason and MasterCategory can be filled here
        /// even though PSQuestionsViewModel, which is used for saving, has neither.
        /// </summary>
        public async Task<List<QuestionsViewModel>> FindPSQuestionsFullData(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Psquestions", null, null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Reads the full question list from the Pzlquestions controller root; this class has no
        /// save or delete method for this set.
        /// </summary>
        public async Task<List<QuestionsViewModel>> FindPZLQuestionsFullData(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Pzlquestions", null, null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same as the other full-data calls, against Pppquestions; like the Pzl set, it has no
        /// matching save or delete here.
        /// </summary>
        public async Task<List<QuestionsViewModel>> FindPppQuestionsFullData(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Pppquestions", null, null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Posts the model to SaveQuestionWPA on the shared api/Questions controller and reads the
        /// reply as a boolean. A reply that cannot be read as a boolean throws to the caller.
        /// </summary>
        public async Task<bool?> SaveQuestionWPA(string token, CollectorsPermissionQuestionsViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Questions", "SaveQuestionWPA", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<bool>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Saves a three-answer PZSS question through the same controller and returns the server's
        /// true or false, or null on an empty reply.
        /// </summary>
        public async Task<bool?> SaveQuestionPZSS(string token, PZSSQuestionsViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Questions", "SaveQuestionPZSS", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<bool>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Saves a PS question; its model has no Reason or MasterCategory, so the posted model
        /// carries neither.
        /// </summary>
        public async Task<bool?> SaveQuestionPS(string token, PSQuestionsViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Questions", "SaveQuestionPS", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<bool>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Deletion posts the whole model, not only its Id, to DeleteQuestionWPA.
        /// </summary>
        public async Task<bool?> DeleteQuestionWPA(string token, CollectorsPermissionQuestionsViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Questions", "DeleteQuestionWPA", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<bool>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same delete pattern for the PZSS model; the bool? result follows the same split into
        /// true, false or null as the saves.
        /// </summary>
        public async Task<bool?> DeleteQuestionPZSS(string token, PZSSQuestionsViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Questions", "DeleteQuestionPZSS", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<bool>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Deletes a PS question; as with every method here, network and parse errors are not
        /// caught and reach the caller.
        /// </summary>
        public async Task<bool?> DeleteQuestionPS(string token, PSQuestionsViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Questions", "DeleteQuestionPS", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<bool>(data);
                return result;
            }

            return null;
        }
    }
}
