using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Net7.Herramientas
{
    public static class WebToken
    {
        /// <summary>
        /// Each call adds a new GUID as jti, so two tokens built from the same inputs still differ.
        /// </summary>
        public static string BuildToken(string pKey, int pDiasExpiracion, string pId, string pNombre, string pIdServidor)
        {
            //------------------------RUTINA QUE ME CREA EL TOKEN DE AUTORIZACIÓN DEL API -----------------------------------------------------------
            //Definir el token de autenticación en base a todos estos parámetros
            List<Claim> claims = new List<Claim>
            {
                new Claim("unique_name", pNombre),
                new Claim("Id", pId),
                new Claim("IdServidor",pIdServidor),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
            };

            //Definir la firma con clave secreta que yo quiera en base a todos estos parámetros
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(pKey));
            // The key is the UTF-8 bytes of pKey under HMAC-SHA256, so validation must use the
            // same string.
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
            // Expiry is in UTC. Zero or negative days give a token that is already expired.
            var expiration = DateTime.UtcNow.AddDays(pDiasExpiracion);

            var token = new JwtSecurityToken(
                claims: claims,
                expires: expiration,
                signingCredentials: creds);

            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
