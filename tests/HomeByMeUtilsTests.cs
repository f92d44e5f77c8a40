/*
 * Checks HomeByMeUtils' token-expiry test and its encoding helpers. token builds a three-part
 * dot-separated string whose middle part is the given JSON in base64url, and exp supplies that
 * JSON with an exp claim as a compact UTC date string. The facts pass tokens with future, past,
 * numeric, missing or malformed expiries and expect the past, malformed and expiry-less ones to
 * count as expired.
 */
using System;
using System.Text;
using DraroTia;
using Xunit;

public class HomeByMeUtilsTests
{
    // A three-part token whose base64url payload is the given JSON.
    private static string token(string payloadJson)
    {
        // Base64url without padding: '=' is dropped and '+' and '/' become '-' and '_'.
        string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(payloadJson)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return "eyJhbGciOiJIUzI1NiJ9." + payload + ".c2ln";
    }

    private static string exp(DateTime when)
    {
        return "{\"exp\":\"" + when.ToString("yyyyMMddTHHmmssZ") + "\"}";
    }

    [Fact]
    public void tokenWithFutureExpiryIsNotExpired()
    {
        Assert.False(HomeByMeUtils.isByMePlatformTokenExpired(token(exp(DateTime.UtcNow.AddHours(1)))));
        // A standard JWT exp: seconds since 1970 UTC.
        Assert.False(HomeByMeUtils.isByMePlatformTokenExpired(token("{\"exp\":" + DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() + "}")));
    }

    [Fact]
    public void pastMalformedOrExpiryLessTokensAreExpired()
    {
        Assert.True(HomeByMeUtils.isByMePlatformTokenExpired(token(exp(DateTime.UtcNow.AddHours(-1)))));
        Assert.True(HomeByMeUtils.isByMePlatformTokenExpired(token("{\"exp\":" + DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds() + "}")));
        // Only two dot-separated parts, so the token has no third part.
        Assert.True(HomeByMeUtils.isByMePlatformTokenExpired("only.two"));
        // A payload with no exp claim counts as expired.
        Assert.True(HomeByMeUtils.isByMePlatformTokenExpired(token("{\"sub\":\"jdoe\"}")));
    }

    [Fact]
    public void base64urlAndSha256Helpers()
    {
        // Plain base64 of these bytes is "+/8=".
        Assert.Equal("-_8", HomeByMeUtils.base64urlencodeNoPadding(new byte[] { 0xfb, 0xff }));
        // SHA-256 of "abc" as lowercase hex, with BitConverter's dashes removed.
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad",
            BitConverter.ToString(HomeByMeUtils.sha256("abc")).Replace("-", "").ToLowerInvariant());
        string first = HomeByMeUtils.randomDataBase64url(32);
        // 32 bytes give 44 base64 characters ending in one '='; dropping that padding leaves 43.
        Assert.Equal(43, first.Length);
        Assert.NotEqual(first, HomeByMeUtils.randomDataBase64url(32));
    }
}
