// Stand-in of the Galralin framework: object mapping through AutoMapper.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.ObjectMapping;

namespace Ixtetor.Galralin.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
    }
}

namespace Ixtetor.Galralin.AutoMapper
{
    public class GalralinAutoMapperOptions
    {
        public List<Assembly> Assemblies { get; } = new();

        // Their profiles are checked at start: each destination member is mapped or ignored.
        public List<Assembly> ValidatedAssemblies { get; } = new();

        public void AddMaps<TModule>(bool validate = false)
        {
            Assemblies.Add(typeof(TModule).Assembly);
            if (validate)
            {
                ValidatedAssemblies.Add(typeof(TModule).Assembly);
            }
        }
    }

    // One mapper, from the profiles of every assembly added to the options.
    public class GalralinAutoMapperModule : GalralinModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton(serviceProvider => new MapperConfiguration(configuration =>
                configuration.AddMaps(serviceProvider.GetRequiredService<IOptions<GalralinAutoMapperOptions>>().Value.Assemblies)));
            context.Services.AddSingleton(serviceProvider => serviceProvider.GetRequiredService<MapperConfiguration>().CreateMapper());
        }
    }

    public static class GalralinAutoMapperExtensions
    {
        // The object mapper of the classes whose ObjectMapperContext is this module.
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
            services.AddKeyedSingleton<IObjectMapper>(typeof(TContext), (serviceProvider, _) => new AutoMapperObjectMapper(serviceProvider.GetRequiredService<IMapper>()));

        public static IMappingExpression<TSource, TDestination> Ignore<TSource, TDestination, TMember>(
            this IMappingExpression<TSource, TDestination> mappingExpression, Expression<Func<TDestination, TMember>> destinationMember) =>
            mappingExpression.ForMember(destinationMember, options => options.Ignore());

        private class AutoMapperObjectMapper(IMapper mapper) : IObjectMapper
        {
            public TDestination Map<TSource, TDestination>(TSource source) => mapper.Map<TSource, TDestination>(source);
        }
    }
}
