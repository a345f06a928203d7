// Stand-in for the ExpressMapper package (not served): its static Mapper, handing the mapping to Mapster.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Mapster;

namespace ExpressMapper
{
    public static class Mapper
    {
        static readonly TypeAdapterConfig Config = new TypeAdapterConfig();
        static readonly HashSet<(Type, Type)> Maps = new HashSet<(Type, Type)>();

        public static bool MapExists(Type source, Type destination) => Maps.Contains((source, destination));

        public static IMemberConfiguration<T, TN> Register<T, TN>()
        {
            Maps.Add((typeof(T), typeof(TN)));
            return new MemberConfiguration<T, TN>(Config.NewConfig<T, TN>());
        }

        public static void RegisterCustom<T, TN>(Func<T, TN> convert)
        {
            Maps.Add((typeof(T), typeof(TN)));
            Config.NewConfig<T, TN>().MapWith(src => convert(src));
        }

        public static TN Map<T, TN>(T src) => src.Adapt<T, TN>(Config);

        public static void Compile() => Config.Compile();
    }

    public interface IMemberConfiguration<T, TN>
    {
        IMemberConfiguration<T, TN> Ignore<TMember>(Expression<Func<TN, TMember>> dest);
        IMemberConfiguration<T, TN> Member<TMember, TNMember>(Expression<Func<TN, TNMember>> dest, Expression<Func<T, TMember>> src);
    }

    class MemberConfiguration<T, TN> : IMemberConfiguration<T, TN>
    {
        readonly TypeAdapterSetter<T, TN> _setter;

        public MemberConfiguration(TypeAdapterSetter<T, TN> setter) => _setter = setter;

        public IMemberConfiguration<T, TN> Ignore<TMember>(Expression<Func<TN, TMember>> dest)
        {
            _setter.Ignore(Expression.Lambda<Func<TN, object>>(Expression.Convert(dest.Body, typeof(object)), dest.Parameters));
            return this;
        }

        public IMemberConfiguration<T, TN> Member<TMember, TNMember>(Expression<Func<TN, TNMember>> dest, Expression<Func<T, TMember>> src)
        {
            _setter.Map(dest, src);
            return this;
        }
    }
}
