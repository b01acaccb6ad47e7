/*
 * Looks up an application's latest version in a JSON list downloaded from the URL given at
 * construction. GetLastVersion fetches the list, reads it as AppInfo entries and returns the
 * version of the first entry whose name matches, otherwise an empty string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net;


namespace UpdateChecker
{
    
    public class UpdateChecker
    {
        private string link = string.Empty;


        /// <summary>
        /// One JSON array element; System.Text.Json matches property names case-sensitively by
        /// default, so keys must be "name" and "version".
        /// </summary>
        private class AppInfo
        {
            public string name { get; set; }
            public string version { get; set; }
            
            public AppInfo() { }
            public AppInfo(string name, string version) 
            { 
                this.name = name; this.version = version;   
            }

        }

        public UpdateChecker(string LinkToJson) 
        {  
            link = LinkToJson; 
        }

        /// <summary>
        /// Получить последнюю версию игры. Возвращает строковое представление последней версии.
        /// </summary>
        /// <param name="AppName">Имя проверяемого клиента (BlueStacks, Nox, etc.)</param>
        public async Task<string> GetLastVersion(string AppName)
        {
            if (this.link == string.Empty) return "";

            var version = ""; 
            HttpClient httpClient = new HttpClient();
            try
            {
                var httpResponse = await httpClient.GetAsync(this.link);
                // Only 400 and 404 return early; other status codes still have their body parsed.
                if (httpResponse.StatusCode == HttpStatusCode.BadRequest || httpResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    return "";
                }

                List<AppInfo> info;
                info = JsonSerializer.Deserialize<List<AppInfo>>(httpResponse.Content.ReadAsStringAsync().Result.ToString());
                foreach (AppInfo ap in info)
                {
                    // Case-sensitive match, so "nox" misses an entry named "Nox"; an entry without
                    // a name throws here, caught below.
                    if (ap.name.Equals(AppName))
                    {
                        version = ap.version;
                        break;
                    }
                }
            }
            catch (Exception) 
            { 
                // Network errors, malformed JSON and a literal null body all end here with an
                // empty result.
                return ""; 
            }
            finally
            {
                httpClient.Dispose();
            }
            
            return version;
        }

    }
}
