/*
 * Builds and runs the web host. It reads the settings file into a singleton, registers the unit of
 * work and the three services as scoped, and configures log4net, JWT bearer authentication and the
 * controllers, then starts serving. Each request gets its own services and unit of work, and they
 * all share one SettingDto.
 */
using System.Text;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using Net7.Herramientas;
using Net7.Services;
using Net7.Services.Interfaces;
using Net7.UnitOfWork.Interfaces;
using Net7.UnitOfWork.SqlServer;

namespace Net7.WebApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            // The settings file is read once and shared by every service.
            var settingDto = ValoresSetting.AsignarValores(Path.Combine(builder.Environment.ContentRootPath, "wwwroot", "Setting", "SettingsEnviroment.json"));
            // Registered as an instance, so UnitOfWorkSqlServer and the services receive this same
            // object through their constructors.
            builder.Services.AddSingleton(settingDto);
            builder.Services.AddScoped<IUnitOfWork, UnitOfWorkSqlServer>();
            builder.Services.AddScoped<ITokenServices, TokenServices>();
            builder.Services.AddScoped<IWebApiServices, WebApiServices>();
            builder.Services.AddScoped<IValesLiberadosServices, ValesLiberadosServices>();

            // The services log through log4net; its basic configuration writes to the console.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly));

            // Accepts the tokens that TokenServices signs: same key, no issuer or audience set.
            builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(opciones =>
            {
                // ValidateLifetime rejects expired tokens, and signatures are checked against the
                // decrypted JWTKEY, so changing that key makes every token already issued fail.
                opciones.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(Seguridad.Decrypt(settingDto.JWTKEY!)))
                };
            });
            builder.Services.AddControllers();

            var app = builder.Build();
            // Authentication has to run before authorization so that [Authorize] sees the user
            // built from the bearer token; in the other order every protected call would get 401.
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.Run();
        }
    }
}
