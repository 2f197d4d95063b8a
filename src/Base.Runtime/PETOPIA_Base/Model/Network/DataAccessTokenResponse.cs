/*
 * A token response. The expiry checks treat expires_in and refresh_expires_in as absolute Unix
 * seconds, not durations.
 */
using System;

[System.Serializable]
    public class DataAccessTokenResponse
    {
        public string type;
        public long expires_in;
        public string access_token;
        public long refresh_expires_in;
        public string refresh_token;
        public string id_token;

    public bool AccessTokenExpired() {

        // For example expires_in 0 means 1970, so the token always reads as expired.
        return DateTime.UtcNow >= DateTimeOffset.FromUnixTimeSeconds(expires_in).DateTime;
    }

    public bool RefreshTokenExpired()
    {

        return DateTime.UtcNow >= DateTimeOffset.FromUnixTimeSeconds(refresh_expires_in).DateTime;
    }


}
